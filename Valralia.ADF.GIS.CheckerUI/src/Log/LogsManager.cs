/*
 * Collects ILogRecord entries in a list that callers fill through LogRecords, and exports them by
 * reflecting over the public properties of the first record's runtime type. ExportToXML writes one
 * numbered element per record with one child element per property. ExportToDataTable builds one
 * column per property, captioned from DisplayNameAttribute when present, and loads one row per
 * record. Both exports return false when the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using System.Collections;

namespace Valralia.ADF.GIS.CheckerUI.Log
{
    public class LogsManager : ILogsManager
    {
        public const int CONST_EVENTID = 2010001;       
        private List<ILogRecord> logRecords;

        public LogsManager()
        {
            logRecords = new List<ILogRecord>();
        }

        #region ILogsManager 成员

        /// <summary>
        /// Returns the same list instance the constructor created, so records added by callers are
        /// exactly what the exports read.
        /// </summary>
        public List<ILogRecord> LogRecords
        {
            get
            {
                return logRecords;
            }
        }

        /// <summary>
        /// 导出到XML日志文件
        /// </summary>
        /// <param name="xmlPath"></param>
        /// <returns></returns>
        public bool ExportToXML(string xmlPath)
        {
            // With no records there is no first record to take property names from, so nothing is
            // written.
            if (logRecords.Count == 0)
            {
                return false;
            }
            XmlWriter vWriter = XmlWriter.Create(xmlPath);
            // The property list is read once from the first record's type and reused for every
            // record, so all records are expected to share that type.
            System.Reflection.PropertyInfo[] pInfos = logRecords[0].GetType().GetProperties();


            vWriter.WriteStartElement("入库日志");
            for (int i = 0; i < logRecords.Count; i++)
            {
                // Each record becomes one element whose text is its 1-based position, followed by
                // the property child elements; the first record gets 1.
                vWriter.WriteStartElement("编号");
                vWriter.WriteString((i + 1).ToString());
                foreach (System.Reflection.PropertyInfo pInfo in pInfos)
                {
                    object obj = pInfo.GetValue(logRecords[i], null);
                    try
                    {
                        // A null property value makes ToString throw, and the empty catch then
                        // leaves that property's element out for this record.
                        vWriter.WriteElementString(pInfo.Name, obj.ToString());
                    }
                    catch { }
                }
                vWriter.WriteEndElement();
            }
            vWriter.WriteEndElement();
            vWriter.Close();
            return true;
        }

        /// <summary>
        /// 导出到文本文件
        /// </summary>
        /// <param name="textFilePath"></param>
        /// <returns></returns>
        public bool ExportToText(string textFilePath)
        {
            return false;
        }

        /// <summary>
        /// 导出到DataTable
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public bool ExportToDataTable(out DataTable table)
        {
            table = new DataTable();
            // On an empty list the caller still receives a new table with no columns rather than
            // null.
            if (logRecords.Count == 0)
            {
                return false;
            }
            System.Reflection.PropertyInfo[] pInfos = logRecords[0].GetType().GetProperties();
            DataColumn dc = null;
            string disName = "";

            Type type = typeof(System.ComponentModel.DisplayNameAttribute);

            foreach (System.Reflection.PropertyInfo pInfo in pInfos)
            {
                object[] named = pInfo.GetCustomAttributes(type, false);
                // Columns are named by property name; only the caption takes the display name, so
                // a property without the attribute gets its name as caption too.
                if (named.Length== 1)
                {
                    System.ComponentModel.DisplayNameAttribute dna = named[0] as System.ComponentModel.DisplayNameAttribute;
                    disName = dna.DisplayName;
                }
                else
                {
                    disName = pInfo.Name;
                }

                dc = table.Columns.Add(pInfo.Name, Type.GetType(pInfo.PropertyType.ToString()));
                dc.Caption = disName;
            }

            for (int i = 0; i < logRecords.Count; i++)
            {
                System.Collections.IList array = new ArrayList();
                
                foreach (System.Reflection.PropertyInfo pInfo in pInfos)
                {
                    object obj = pInfo.GetValue(logRecords[i], null);
                    array.Add(obj);
                }

                // Values are placed in property order, which matches the column order built above,
                // so value j lands in column j.
                object[] values = new object[pInfos.Length];

                for (int j = 0; j < array.Count; j++)
                {
                    values.SetValue(array[j], j);
                }

                // With acceptChanges true the loaded rows are marked unchanged, and since the
                // table has no primary key each call appends a new row.
                table.LoadDataRow(values, true);
            }

            return true;
        }



        public bool WriteLogToSystem(int SubSysID)
        {
            bool rsl;
            try
            {
                foreach (ILogRecord temp in logRecords)
                {
                }
                rsl = true;
            }
            catch
            {
                rsl = false;
            }
            return rsl;
        }

        #endregion
    }
}
