-- Template\topology.gdb: copied into each task folder (CheckTask.Open); layers are copied in at
-- run time: an empty database.
-- The feature dataset "dataset" the topology rules copy layers into (CheckTask.ClearTopology opens it).
CREATE TABLE GDB_Datasets (Name TEXT PRIMARY KEY COLLATE NOCASE, SRText TEXT);
INSERT INTO GDB_Datasets VALUES ('dataset', NULL);
