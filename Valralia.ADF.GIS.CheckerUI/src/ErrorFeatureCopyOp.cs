/*
 * Copies flagged features into an error feature class. Each DataRow names a source object ID in
 * ErrorOldOID, and the matching source feature's geometry, shared user fields and the row's error
 * columns are written to the target through a buffered insert cursor. CopyFeatures runs the whole
 * batch inside an edit session opened by StartEdit and closed by StopEdit. It flushes every
 * FlashTag rows and raises progress, per-feature error and final result events as it goes.
 * CopyFeaturesEx and CopyRow each insert a single record carrying the error columns and open no
 * edit session of their own, while the private helpers find the fields both classes share, decide
 * whether shapes need reprojection and read DataRow values with typed defaults for DBNull.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using System.Windows;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.MIS.Business;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// Holds no state besides the FlashTag batch size and the attached handlers, so one instance
    /// can run several copies in turn; every event is raised synchronously on the calling thread.
    /// </summary>
    class ErrorFeatureCopyOp
    {
        #region 事件
        /// <summary>
        /// Shared by both progress events: the count event carries the total row count before the
        /// loop, the position event carries the running row count at each flush and at the end.
        /// </summary>
        public delegate void ProgressEventHandler(int iValue);
        /// <summary>
        /// Private backing delegate that InvokeTransferProgress null-checks and raises; the public
        /// event below only adds and removes handlers on it.
        /// </summary>
        private event ProgressEventHandler progressPositionChange;

        public event ProgressEventHandler OnProgressPositionChange
        {
            add
            {
                this.progressPositionChange = (ProgressEventHandler)Delegate.Combine(this.progressPositionChange, value);
            }
            remove
            {
                this.progressPositionChange = (ProgressEventHandler)Delegate.Remove(this.progressPositionChange, value);
            }
        }

        /// <summary>
        /// Backing delegate for the count event, raised once per CopyFeatures call that gets an
        /// edit session, before any row is read.
        /// </summary>
        private event ProgressEventHandler progressCountChange;

        public event ProgressEventHandler OnProgressCountChange
        {
            add
            {
                this.progressCountChange = (ProgressEventHandler)Delegate.Combine(this.progressCountChange, value);
            }
            remove
            {
                this.progressCountChange = (ProgressEventHandler)Delegate.Remove(this.progressCountChange, value);
            }
        }

        /// <summary>
        /// Raised for a feature whose shape cannot be set, for a batch whose flush fails, and for
        /// an unexpected failure of the whole copy, in which case OID is -1.
        /// </summary>
        public delegate void CopyErrorEventHandler(string strFCName, int OID, System.Exception ex);
        private event CopyErrorEventHandler copyError;

        public event CopyErrorEventHandler OnCopyError
        {
            add
            {
                this.copyError = (CopyErrorEventHandler)Delegate.Combine(this.copyError, value);
            }
            remove
            {
                this.copyError = (CopyErrorEventHandler)Delegate.Remove(this.copyError, value);
            }
        }

        /// <summary>
        /// Raised on every return of CopyFeatures with the filled TransferResult, including the
        /// early rejections.
        /// </summary>
        public delegate void TransferResultEventHandler(TransferResult pResult);
        private event TransferResultEventHandler transferEnd;

        public event TransferResultEventHandler TransferEnd
        {
            add
            {
                this.transferEnd = (TransferResultEventHandler)Delegate.Combine(this.transferEnd, value);
            }
            remove
            {
                this.transferEnd = (TransferResultEventHandler)Delegate.Remove(this.transferEnd, value);
            }
        }

        /// <summary>
        /// Batch size for the insert cursor: after this many rows CopyFeatures flushes buffered
        /// features and reports progress. The counter starts at 1 and is compared for equality, so
        /// zero or a negative value never triggers the periodic flush and everything is written by
        /// the final flush after the loop.
        /// </summary>
        private int flashTag;

        /// <summary>
        /// 进行Flash操作的要素数间隔
        /// </summary>
        public int FlashTag
        {
            get { return flashTag; }
            set { flashTag = value; }
        }
        #endregion

        #region 构造
        public ErrorFeatureCopyOp()
        {

            // Default batch of 1000: with 2500 rows that all copy, the cursor is flushed at rows
            // 1000 and 2000, and the last 500 by the flush after the loop.
            flashTag = 1000;
        }
        #endregion

        #region 要素拷贝
        /// <summary>
        /// 要素拷贝
        /// </summary>
        /// <param name="srcFC"></param>
        /// <param name="trgFC"></param>
        /// <param name="errorRows"></param>
        /// <param name="transferResult"></param>
        /// <returns></returns>
        public bool CopyFeatures(IFeatureClass srcFC, IFeatureClass trgFC, DataRow[] errorRows, out TransferResult transferResult)
        {
            // Checks that both classes are simple and share a shape type, then opens an edit
            // session on the target and walks errorRows in order. For each row it fetches the
            // source feature by ErrorOldOID, projects a shape copy when the spatial references
            // differ, copies shared fields and error columns, and inserts the feature. Returns
            // true when the loop and final flush finish, with the result type telling full from
            // partial success; returns false on rejection, edit-start failure, a flush failure or
            // any other exception.
            transferResult = new TransferResult();
            IDataset srcDataset = (IDataset)srcFC;
            IDataset trgDataset = (IDataset)trgFC;

            string srcFCName = srcDataset.Name;
            string trgFCName = trgDataset.Name;
            transferResult.srcFCName = srcFCName;
            transferResult.trgFCName = trgFCName;

            // Never set to false, so the finally block below always checks the target and deletes
            // it when it has no features, also after an early return from inside the try.
            bool isFirstToStartEdit = true;

            //检查要素类Type和shapeType
            if (srcFC.FeatureType != esriFeatureType.esriFTSimple || trgFC.FeatureType != esriFeatureType.esriFTSimple)
            {
                // Rejected before any edit starts, so the result carries only the two class names
                // and its default type and counts.
                InvokeTransferResult(transferResult);
                return false;
            }
            // Shapes are assigned without conversion, so the geometry types must match exactly; a
            // polygon source cannot fill a polyline target.
            if (srcFC.ShapeType != trgFC.ShapeType)
            {
                InvokeTransferResult(transferResult);
                return false;
            }

            //-------------------Coding--------------------
            int tempCount = 0;			//Flush间隔计数
            // Counts every row, including rows skipped for a missing OID or source feature, so
            // skipped rows end up in completeFCount and in the progress value.
            int totalCount = 0;			//进度条的进度值
            // Rows lost to a shape error, plus a whole batch when a flush fails.
            int copyErrorCount = 0;		//拷贝中遇到失败的错误数量

            IGeoDataset srcGeoDataset = srcFC as IGeoDataset;
            IGeoDataset desGeoDataset = trgFC as IGeoDataset;
            ISpatialReference pOutSP = srcGeoDataset.SpatialReference;
            ISpatialReference pInSP = desGeoDataset.SpatialReference;
            bool isNeedProject = false;
            // Projection is considered only when both references are known; if either is
            // UnknownCoordinateSystem, shapes keep their coordinates as they are.
            if (!(pOutSP is UnknownCoordinateSystem) && !(pInSP is UnknownCoordinateSystem))
            {
                isNeedProject = IsNeedProject(pOutSP, pInSP);
            }
            // Both classes passed the simple-type check above, so this list is not null here; it
            // holds upper-cased names of user fields present in both with compatible types.
            ArrayList aryCommonFields = GetCommonCustomFields(ref srcFC, ref trgFC); //公共字段

            try
            {
                // Nothing has been written yet on failure, but the finally block still runs and
                // may delete an empty target.
                if (StartEdit(trgFC) == false)
                {
                    InvokeTransferResult(transferResult);
                    return false;
                }

                IFeatureBuffer trgFB = null;
                IFeature srcFeature = null;
                IGeometry srcShape = null;
                int i = 0;
                bool isCopyFeatureFail = false; //是否拷贝要素失败
                // Insert(true) gives a buffering cursor: inserted features are held until Flush,
                // which is why the loop flushes in FlashTag batches and a failed flush counts a
                // whole batch as lost.
                IFeatureCursor trgFCursor = trgFC.Insert(true);

                int rowsCount = errorRows.Length;
                transferResult.totalFCount = rowsCount;
                transferResult.startTime = DateTime.Now;
                DataRow pRow = null;
                int OID = -1;
                // Sets the progress maximum before any row is processed.
                InvokeTransferCount(rowsCount);

                for (int rowIndex = 0; rowIndex < rowsCount; rowIndex++)
                {
                    isCopyFeatureFail = false;
                    tempCount++;
                    totalCount++;
                    pRow = errorRows[rowIndex];
                    // A DBNull ErrorOldOID comes back as int.MinValue and fails the OID > 0 test,
                    // as do 0 and negative ids, so such rows are skipped without an error event.
                    OID = ValidateDataRow_N(pRow, "ErrorOldOID");
                    if (OID > 0)
                    {
                        srcFeature = srcFC.GetFeature(OID);
                    }
                    else
                    {
                        srcFeature = null;
                    }
                    if (srcFeature != null) //拷贝该要素
                    {
                        //（1）拷贝要素
                        trgFB = trgFC.CreateFeatureBuffer();
                        // ShapeCopy returns a copy, so projecting it in place below leaves the
                        // source feature unchanged.
                        srcShape = srcFeature.ShapeCopy;
                        if (isNeedProject)
                        {
                            // Projects into the target class's reference (pInSP), so stored
                            // coordinates match the target.
                            srcShape.Project(pInSP);
                        }
                        try
                        {
                            trgFB.Shape = srcShape;
                        }
                        catch (Exception ex1)
                        {
                            // The feature is counted as failed and reported, then skipped: no
                            // attributes are copied and nothing is inserted for it.
                            copyErrorCount++;
                            if (copyError != null)
                            {
                                copyError(srcFCName, srcFeature.OID, ex1);
                            }
                            isCopyFeatureFail = true;
                        }

                        //（2）拷贝属性
                        if (!isCopyFeatureFail)
                        {
                            #region 拷贝大于ShapeLen ShapeArea字段
                            // Fields are copied one at a time by name; source values that are
                            // DBNull, or that go to non-editable target fields, leave the buffer's
                            // defaults in place.
                            for (i = 0; i < aryCommonFields.Count; i++)
                            {
                                string fieldName = aryCommonFields[i].ToString();
                                // A failing field is swallowed, so one bad value does not stop the
                                // other fields.
                                try
                                {
                                    CopyFieldValueByName(ref srcFeature, ref trgFB, fieldName);
                                }
                                catch (System.Exception ex2)
                                {
                                }
                            }
                            #endregion

                            try
                            {
                                // Runs after the shared fields, so an error column with the same
                                // name as a shared field ends up with the row's value. Failures
                                // such as a column missing from the DataRow are swallowed, so the
                                // feature is still inserted.
                                SetErrorFieldValue(trgFB, pRow);
                            }
                            catch (System.Exception)
                            {
                            }

                            // Only buffered here; the feature reaches the database on the next
                            // Flush.
                            trgFCursor.InsertFeature(trgFB);

                            if (trgFB != null)
                            {
                                // Releases the COM buffer at once, since a fresh buffer is created
                                // for each feature.
                                if (System.Runtime.InteropServices.Marshal.IsComObject(trgFB)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(trgFB);
                            }

                            //由于ArcGIS需要进行shape的数据库空间索引计算，所以拷贝要素不能太快
                            if (tempCount == flashTag)
                            {
                                try
                                {
                                    trgFCursor.Flush();
                                }
                                catch (System.Exception ex3)
                                {
                                    StopEdit(trgFC, false);
                                    // A failed flush loses the whole buffered batch, so flashTag
                                    // rows are counted as failed, and the edit session is closed
                                    // without saving its edits.
                                    copyErrorCount += flashTag;
                                    if (copyError != null)
                                    {
                                        copyError(srcFCName, srcFeature.OID, ex3);
                                    }

                                    // Example: with FlashTag 1000, three earlier shape errors and
                                    // a failure at the flush reached at row 2000, completeFCount
                                    // is 2000 - (3 + 1000) = 997.
                                    transferResult.completeFCount = totalCount - copyErrorCount;
                                    transferResult.endTime = DateTime.Now;
                                    transferResult.TransResultType = enumTransResultType.enumTransCompleteWithError;
                                    InvokeTransferResult(transferResult);
                                    return false;
                                }

                                // Progress is reported only at flush points, so the position
                                // advances in FlashTag steps.
                                InvokeTransferProgress(totalCount);
                                tempCount = 0;
                            }
                        }
                    }
                }
                //不足flashTag个的存盘
                if (tempCount > 0)
                {
                    try
                    {
                        // Writes the last partial batch; for 2500 rows with FlashTag 1000 this
                        // flushes the final 500.
                        trgFCursor.Flush();
                    }
                    catch (System.Exception ex4)
                    {
                        StopEdit(trgFC, false);
                        // Only the unflushed remainder, tempCount, is counted as failed here, not
                        // a full FlashTag.
                        copyErrorCount += tempCount;
                        if (copyError != null)
                        {
                            copyError(srcFCName, srcFeature.OID, ex4);
                        }
                        transferResult.completeFCount = totalCount - copyErrorCount;
                        transferResult.endTime = DateTime.Now;
                        transferResult.TransResultType = enumTransResultType.enumTransCompleteWithError;
                        InvokeTransferResult(transferResult);
                        return false;
                    }
                }
                // Commits the session; StopEdit also closes the edit operation StartEdit opened.
                StopEdit(trgFC, true);
                // Releases the insert cursor once all its features are flushed and saved.
                if (System.Runtime.InteropServices.Marshal.IsComObject(trgFCursor)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(trgFCursor);
                InvokeTransferProgress(totalCount);
                //-------------------Coding--------------------
            }
            catch (System.Exception ex5)
            {
                // Any other exception from the loop abandons the session's edits and is reported
                // with the source class name and OID -1.
                StopEdit(trgFC, false);
                if (copyError != null)
                {
                    copyError(srcFCName, -1, ex5);
                }
                transferResult.endTime = DateTime.Now;
                transferResult.completeFCount = totalCount - copyErrorCount;
                transferResult.TransResultType = enumTransResultType.enumTransCompleteWithError;
                // Pushes progress to the number of rows reached before the failure.
                InvokeTransferProgress(totalCount);
                InvokeTransferResult(transferResult);
                return false;
            }
            finally
            {
                // Runs after every return from the try, on success or failure.
                if (isFirstToStartEdit)
                {
                    // FeatureCount(null) counts all rows of the target.
                    int pFeatureCount = trgFC.FeatureCount(null);
                    if (pFeatureCount <= 0)
                    {
                        IDataset deldataset = trgFC as IDataset;
                        if (deldataset != null)
                        {
                            // An empty target is deleted from its workspace, so a call that
                            // inserts nothing, even one that succeeds because no source feature
                            // matched, leaves no target class behind.
                            deldataset.Delete();
                        }
                    }
                }
            }

            transferResult.endTime = DateTime.Now;
            // Skipped rows are not failures: a run where no row found a source feature still
            // reports completeFCount equal to the row count and full success.
            transferResult.completeFCount = totalCount - copyErrorCount;
            if (copyErrorCount == 0)
            {
                transferResult.TransResultType = enumTransResultType.enumTransCompleteSuccess;
            }
            else
            {
                transferResult.TransResultType = enumTransResultType.enumTransPartialSuccess;
            }
            InvokeTransferResult(transferResult);
            return true;
        }
        #endregion

        #region 启动、停止编辑模式
        /// <summary>
        /// 启动编辑模式
        /// </summary>
        /// <param name="trgFC"></param>
        /// <returns></returns>
        public bool StartEdit(IFeatureClass trgFC)
        {
            // Puts the target's workspace in an edit session and opens an edit operation,
            // returning false when the workspace is null or editing could not start. An existing
            // session is reused as is. Otherwise a class not registered as versioned is edited in
            // non-versioned multiuser mode where the workspace supports it, and
            // StartEditing(false), without undo/redo, covers every other case, versioned classes
            // included. Pair each successful call with StopEdit.
            IDataset dataSet = (IDataset)trgFC;
            IWorkspace pWS = dataSet.Workspace;
            if (pWS == null) return false;
            IFeatureWorkspace fWS = pWS as IFeatureWorkspace;
            IWorkspaceEdit wseds = fWS as IWorkspaceEdit;
            //开始编辑
            if (!wseds.IsBeingEdited())
            {
                IVersionedObject verObj = dataSet as IVersionedObject;
                if ((verObj == null) || (verObj.IsRegisteredAsVersioned == false))
                {
                    IMultiuserWorkspaceEdit multiWse = fWS as IMultiuserWorkspaceEdit;
                    if (multiWse != null)
                    {
                        if (multiWse.SupportsMultiuserEditSessionMode(
                            esriMultiuserEditSessionMode.esriMESMNonVersioned))
                        {
                            try
                            {
                                multiWse.StartMultiuserEditing(esriMultiuserEditSessionMode.esriMESMNonVersioned);
                            }
                            catch (Exception pErr)
                            {
                                // If the multiuser start throws, a standard session is tried
                                // instead.
                                wseds.StartEditing(false);
                            }
                        }
                        else
                        {
                            wseds.StartEditing(false);
                        }
                    }
                    else
                    {
                        wseds.StartEditing(false);
                    }
                }
                else
                {
                    wseds.StartEditing(false);
                }
                // Returns false when none of the start attempts left the workspace in an edit
                // session.
                if (wseds.IsBeingEdited() == false)
                {
                    return false;
                }
            }
            // An edit operation is opened even when a session was already running; StopEdit closes
            // it.
            wseds.StartEditOperation();

            return true;
        }
        #endregion

        #region 转移ErrorFeature
        /// <summary>
        /// Inserts one feature with geoFeat as its shape, used as is without projection, plus the
        /// error columns of errorRow, then flushes and releases the cursor. It starts no edit
        /// session of its own. Errors are logged and return false. A null geoFeat inserts nothing,
        /// yet the cursor is still flushed and true is returned.
        /// </summary>
        public bool CopyFeaturesEx(IGeometry geoFeat, IFeatureClass trgFC, DataRow errorRow)
        {
            try
            {
                IFeatureBuffer trgFB = null;
                IGeometry pTragetGeo = null;
                int i = 0;
                bool isCopyFeatureFail = false; //是否拷贝要素失败
                IFeatureCursor trgFCursor = trgFC.Insert(true);
                DataRow pRow = null;
                isCopyFeatureFail = false;
                pRow = errorRow;
                if (geoFeat != null) //拷贝该要素
                {
                    //（1）拷贝要素
                    trgFB = trgFC.CreateFeatureBuffer();
                    pTragetGeo = geoFeat;
                    try
                    {
                        // A shape the target rejects is logged and ends the call with false.
                        trgFB.Shape = pTragetGeo;
                    }
                    catch (Exception ex1)
                    {
                        LogHelper.Error.Append(ex1);
                        isCopyFeatureFail = true;
                        return false;
                    }

                    //（2）拷贝属性
                    if (!isCopyFeatureFail)
                    {
                        #region 拷贝大于ShapeLen ShapeArea字段
                        // SetErrorFieldValue runs once per target field and writes the same error
                        // values on each pass; its exceptions are swallowed, so the feature is
                        // inserted anyway.
                        for (i = 0; i < trgFC.Fields.FieldCount; i++)
                        {
                            try
                            {
                                SetErrorFieldValue(trgFB, pRow);
                            }
                            catch (System.Exception ex2)
                            {
                            }
                        }
                        #endregion

                        trgFCursor.InsertFeature(trgFB);

                        if (trgFB != null)
                        {
                            if (System.Runtime.InteropServices.Marshal.IsComObject(trgFB)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(trgFB);
                        }

                        //由于ArcGIS需要进行shape的数据库空间索引计算，所以拷贝要素不能太快

                        try
                        {
                            // With a geometry the feature is flushed here, and the flush after
                            // this block runs again on an empty buffer.
                            trgFCursor.Flush();
                        }
                        catch (System.Exception ex3)
                        {
                            LogHelper.Error.Append(ex3);
                            return false;
                        }
                    }
                }

                try
                {
                    // Also reached when geoFeat is null, in which case there is nothing to write.
                    trgFCursor.Flush();
                }
                catch (System.Exception ex3)
                {
                    LogHelper.Error.Append(ex3);
                    return false;
                }

                if (System.Runtime.InteropServices.Marshal.IsComObject(trgFCursor)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(trgFCursor);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
            //-------------------Coding--------------------

            return true;
        }
        #endregion

        #region 停止编辑模式
        /// <summary>
        /// 停止编辑模式
        /// </summary>
        /// <param name="trgFC"></param>
        /// <param name="isSave">是否保存</param>
        public void StopEdit(IFeatureClass trgFC, bool isSave)
        {
            // Closes the current edit operation and the edit session of the target's workspace,
            // saving when isSave is true and discarding the session's edits otherwise. Does
            // nothing when the workspace is null or not being edited. This ends the session even
            // when StartEdit found it already open.
            IDataset dataSet = (IDataset)trgFC;
            IWorkspace pWS = dataSet.Workspace;
            if (pWS == null) return;
            IWorkspaceEdit wsEdit = null;
            IFeatureWorkspace fws = pWS as IFeatureWorkspace;
            wsEdit = fws as IWorkspaceEdit;
            if (wsEdit.IsBeingEdited())
            {
                wsEdit.StopEditOperation();
                wsEdit.StopEditing(isSave);
            }
        }
        #endregion

        #region 拷贝一行
        /// <summary>
        /// Writes one attribute-only row holding the error columns of errorRow into trgTable
        /// through a buffering insert cursor that is flushed at once. Returns false on any
        /// exception inside the try, after releasing the cursor; the buffer and cursor are created
        /// before the try, so failures there propagate to the caller.
        /// </summary>
        public bool CopyRow(ITable trgTable, DataRow errorRow)
        {
            IRowBuffer newBuff = trgTable.CreateRowBuffer();
            ICursor cur = trgTable.Insert(true);
            try
            {
                #region 写Error字段

                SetErrorFieldValue(newBuff, errorRow);
                #endregion

                cur.InsertRow(newBuff);
                cur.Flush();
                if (System.Runtime.InteropServices.Marshal.IsComObject(cur)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(cur);
                return true;
            }
            catch (System.Exception)
            {
                if (cur != null)
                {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(cur)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(cur);
                }
                return false;
            }
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 设置错误信息
        /// </summary>
        /// <param name="trgFBuffer"></param>
        /// <param name="pRow"></param>
        private void SetErrorFieldValue(IRowBuffer trgFBuffer, DataRow pRow)
        {
            // Copies the six error columns of pRow into same-named target fields when the target
            // has them; a null buffer or row does nothing. A field is written only when FindField
            // returns more than 0, which skips missing fields (-1) and any field at index 0.
            // ErrorOID goes in as a number (int.MinValue when DBNull), the other five as text
            // (empty when DBNull). A column absent from the DataRow throws from its indexer and
            // stops the remaining fields.
            if (trgFBuffer == null || pRow == null)
            {
                return;
            }
            int errorOID = 0;
            int errorDesIndex = 0;
            int ruleIndex = 0;
            int errorLevelIndex = 0;
            int lyrIndex = 0;
            int oldOidIndex = 0;
            errorOID = trgFBuffer.Fields.FindField("ErrorOID");
            if (errorOID > 0)
            {
                trgFBuffer.set_Value(errorOID, ValidateDataRow_N(pRow, "ErrorOID"));
            }
            errorDesIndex = trgFBuffer.Fields.FindField("ErrorDes");
            if (errorDesIndex > 0)
            {
                trgFBuffer.set_Value(errorDesIndex, ValidateDataRow_S(pRow, "ErrorDes"));
            }
            ruleIndex = trgFBuffer.Fields.FindField("Rule");
            if (ruleIndex > 0)
            {
                trgFBuffer.set_Value(ruleIndex, ValidateDataRow_S(pRow, "Rule"));
            }
            errorLevelIndex = trgFBuffer.Fields.FindField("ErrorLevel");
            if (errorLevelIndex > 0)
            {
                trgFBuffer.set_Value(errorLevelIndex, ValidateDataRow_S(pRow, "ErrorLevel"));
            }

            oldOidIndex = trgFBuffer.Fields.FindField("ErrorOldOID");
            if (oldOidIndex > 0)
            {
                trgFBuffer.set_Value(oldOidIndex, ValidateDataRow_S(pRow, "ErrorOldOID"));
            }

            lyrIndex = trgFBuffer.Fields.FindField("LayerName");
            if (lyrIndex > 0)
            {
                // Keeps only the text before the first underscore: "Roads_1" gives "Roads", a name
                // without an underscore stays whole and an empty value stays empty.
                trgFBuffer.set_Value(lyrIndex, ValidateDataRow_S(pRow, "LayerName").Split('_')[0]);
            }
        }
        /// <summary>
        /// Same field mapping for feature buffers. CopyFeatures and CopyFeaturesEx bind to this
        /// overload because their buffers are typed IFeatureBuffer, while CopyRow binds to the
        /// IRowBuffer one.
        /// </summary>
        private void SetErrorFieldValue(IFeatureBuffer trgFBuffer, DataRow pRow)
        {
            if (trgFBuffer == null || pRow == null)
            {
                return;
            }
            int errorOID = 0;
            int errorDesIndex = 0;
            int ruleIndex = 0;
            int errorLevelIndex = 0;
            int lyrIndex = 0;
            int oldOidIndex = 0;
            errorOID = trgFBuffer.Fields.FindField("ErrorOID");
            if (errorOID > 0)
            {
                trgFBuffer.set_Value(errorOID, ValidateDataRow_N(pRow, "ErrorOID"));
            }
            errorDesIndex = trgFBuffer.Fields.FindField("ErrorDes");
            if (errorDesIndex > 0)
            {
                trgFBuffer.set_Value(errorDesIndex, ValidateDataRow_S(pRow, "ErrorDes"));
            }
            ruleIndex = trgFBuffer.Fields.FindField("Rule");
            if (ruleIndex > 0)
            {
                trgFBuffer.set_Value(ruleIndex, ValidateDataRow_S(pRow, "Rule"));
            }
            errorLevelIndex = trgFBuffer.Fields.FindField("ErrorLevel");
            if (errorLevelIndex > 0)
            {
                trgFBuffer.set_Value(errorLevelIndex, ValidateDataRow_S(pRow, "ErrorLevel"));
            }

            oldOidIndex = trgFBuffer.Fields.FindField("ErrorOldOID");
            if (oldOidIndex > 0)
            {
                trgFBuffer.set_Value(oldOidIndex, ValidateDataRow_S(pRow, "ErrorOldOID"));
            }

            lyrIndex = trgFBuffer.Fields.FindField("LayerName");
            if (lyrIndex > 0)
            {
                trgFBuffer.set_Value(lyrIndex, ValidateDataRow_S(pRow, "LayerName").Split('_')[0]);
            }
        }
        /// <summary>
        /// Raises TransferEnd only if a handler is attached; the two helpers below do the same for
        /// the progress events.
        /// </summary>
        private void InvokeTransferResult(TransferResult transferResult)
        {
            if (transferEnd != null)
            {
                transferEnd(transferResult);
            }
        }

        /// <summary>
        /// Sends the number of rows processed so far.
        /// </summary>
        private void InvokeTransferProgress(int iValue)
        {
            if (progressPositionChange != null)
            {
                progressPositionChange(iValue);
            }
        }

        /// <summary>
        /// Sends the total row count used as the progress maximum.
        /// </summary>
        private void InvokeTransferCount(int count)
        {
            if (progressCountChange != null)
            {
                progressCountChange(count);
            }
        }

        /// <summary>
        /// 获取准备拷贝的要素
        /// </summary>
        /// <param name="maskGeometry"></param>
        /// <param name="featureShape"></param>
        /// <returns></returns>
        private IGeometry GetNewGeometry(IGeometry maskGeometry, IGeometry featureShape)
        {
            // Clips featureShape to maskGeometry. A shape wholly inside the mask is returned
            // unchanged, as the same object rather than a copy. Otherwise polylines are
            // intersected keeping line parts and polygons keeping area parts. Null comes back for
            // shapes without ITopologicalOperator, for other geometry types such as points, and
            // when the intersection throws.
            IRelationalOperator relationalOperator = maskGeometry as IRelationalOperator;

            if (relationalOperator.Contains(featureShape))
            {
                return featureShape;
            }

            IGeometry newGeometry = null;
            ITopologicalOperator pTopologicalOperator = null;

            if (featureShape is ITopologicalOperator)
            {
                pTopologicalOperator = (ITopologicalOperator)featureShape;
            }
            if (pTopologicalOperator == null)
            {
                return newGeometry;
            }

            if (featureShape is IPolyline)
            {
                try
                {
                    newGeometry = pTopologicalOperator.Intersect(maskGeometry, esriGeometryDimension.esriGeometry1Dimension);
                }
                catch
                {
                    newGeometry = null;
                }
                return newGeometry;
            }

            if (featureShape is IPolygon)
            {
                try
                {
                    newGeometry = pTopologicalOperator.Intersect(maskGeometry, esriGeometryDimension.esriGeometry2Dimension);
                }
                catch
                {
                    newGeometry = null;
                }
                return newGeometry;
            }
            return null;
        }

        /// <summary>
        /// 属性拷贝
        /// </summary>
        /// <param name="srcFeature"></param>
        /// <param name="desFeature"></param>
        /// <param name="pName"></param>
        private void CopyFieldValueByName(ref IFeature srcFeature, ref IFeatureBuffer desFeature, string pName)
        {
            // Copies one attribute by name from the source feature to the target buffer. A name
            // missing from the source is ignored. A name missing from the target is retried under
            // its other spelling and ignored if still absent. The value is set only on an editable
            // target field and only when it is not DBNull, so a null source value leaves the
            // buffer's default.
            int sFieldIndex = srcFeature.Fields.FindField(pName);
            if (sFieldIndex == -1)
            {
                return;
            }
            object srcValue = srcFeature.get_Value(sFieldIndex);
            int dFieldIndex = desFeature.Fields.FindField(pName);

            //如果目标Field为-1，可能是由于转库时修改了shapeLL shapeArea的字段类型导致的
            if (dFieldIndex == -1)
            {
                // Example: a source SHAPE_LENGTH field with a target holding SHAPE.LEN is looked
                // up again as SHAPE.LEN, and the reverse mapping works the same way.
                switch (pName)
                {
                    case "SHAPE_LENGTH":
                        pName = "SHAPE.LEN";
                        break;
                    case "SHAPE_AREA":
                        pName = "SHAPE.AREA";
                        break;
                    case "SHAPE.LEN":
                        pName = "SHAPE_LENGTH";
                        break;
                    case "SHAPE.AREA":
                        pName = "SHAPE_AREA";
                        break;
                    default:
                        break;
                }
                dFieldIndex = desFeature.Fields.FindField(pName);
            }

            if (dFieldIndex == -1)
            {
                return;
            }

            IField desField = desFeature.Fields.get_Field(dFieldIndex);
            if (desField.Editable)
            {
                if (Convert.IsDBNull(srcValue))
                {
                    return;
                }
                desFeature.set_Value(dFieldIndex, srcValue);
            }
        }

        /// <summary>
        /// 获得两个要素类的公共字段赋值
        /// </summary>
        /// <param name="srcClass"></param>
        /// <param name="desClass"></param>
        /// <returns></returns>
        private ArrayList GetCommonCustomFields(ref IFeatureClass srcClass, ref IFeatureClass desClass)
        {
            // Lists the upper-cased names of user fields that both classes carry with compatible
            // types: identical types, or integer in the source and double in the target, a
            // widening that keeps the value. A LONG source with a DOUBLE target is kept, the
            // reverse is not. Returns null when the feature types differ or when the type is
            // neither simple nor annotation.
            if (srcClass.FeatureType != desClass.FeatureType)
            {
                return null;
            }

            ArrayList srcFields = GetCustomizeFields(ref srcClass);
            ArrayList desFields = GetCustomizeFields(ref desClass);
            if (srcFields == null || desFields == null)
            {
                return null;
            }
            ArrayList pCommonFields = new ArrayList();
            IField srcField = null;
            IField desField = null;
            int i = 0;
            for (i = 0; i < srcFields.Count; i++)
            {
                string fieldName = srcFields[i].ToString();
                if (desFields.Contains(fieldName.ToUpper())) //如果目标要素类包含源要素类的非基本字段名
                {
                    srcField = GetFieldByFieldName(fieldName, ref srcClass);
                    desField = GetFieldByFieldName(fieldName, ref desClass);
                    if (srcField.Type == desField.Type)
                    {
                        pCommonFields.Add(fieldName);
                    }
                    else if (srcField.Type == esriFieldType.esriFieldTypeInteger &&
                             desField.Type == esriFieldType.esriFieldTypeDouble)
                    {
                        pCommonFields.Add(fieldName);
                    }

                }
            }
            return pCommonFields;
        }

        /// <summary>
        /// 根据字段名返回要素类的字段对象
        /// </summary>
        /// <param name="name"></param>
        /// <param name="fc"></param>
        public static IField GetFieldByFieldName(string name, ref IFeatureClass fc)
        {
            // FindField gives -1 for an unknown name, so callers must pass a name the class has.
            int ifield = fc.FindField(name);
            IFields fields;
            fields = fc.Fields;
            IField f;
            f = fields.get_Field(ifield);
            return f;
        }

        /// <summary>
        /// 获取自定义字段
        /// </summary>
        /// <param name="fcSource"></param>
        /// <returns></returns>
        private ArrayList GetCustomizeFields(ref IFeatureClass fcSource)
        {
            // Returns the upper-cased names of every field of fcSource that is not in the default
            // list for its feature type, or null when that type has no default list.
            ArrayList pCustomizeFields = new ArrayList();
            ArrayList pDefaultFields = GetDefaultFields(fcSource.FeatureType);
            if (pDefaultFields == null)
            {
                return null;
            }

            IFields fields;
            fields = fcSource.Fields;
            IField field = null;
            int j = 0;
            for (j = 0; j < fields.FieldCount; j++)
            {
                field = fields.get_Field(j);
                if (!pDefaultFields.Contains(field.Name.ToUpper()))
                {
                    pCustomizeFields.Add(field.Name.ToUpper());
                }
            }
            return pCustomizeFields;
        }

        /// <summary>
        /// 获取默认字段
        /// </summary>
        /// <param name="featureType"></param>
        /// <returns></returns>
        private ArrayList GetDefaultFields(esriFeatureType featureType)
        {
            // Builds the upper-cased names treated as system fields and left out of the
            // shared-field copy. These are the required fields from the class description for
            // simple or annotation classes, plus FID, LENGTH, AREA and both spellings of the shape
            // length and area fields. Other feature types return null.
            ArrayList pDefaultFields = new ArrayList();
            int i = 0;
            IFields fields;
            IField field;
            IObjectClassDescription objecClsDesc;

            switch (featureType)
            {
                case esriFeatureType.esriFTSimple:
                    objecClsDesc = new FeatureClassDescriptionClass();
                    break;
                case esriFeatureType.esriFTAnnotation:
                    objecClsDesc = new AnnotationFeatureClassDescriptionClass();
                    break;
                default:
                    objecClsDesc = null;
                    break;
            }
            if (objecClsDesc == null)
            {
                return null;
            }
            fields = objecClsDesc.RequiredFields;
            for (i = 0; i < fields.FieldCount; i++)
            {
                field = fields.get_Field(i);
                pDefaultFields.Add(field.Name.ToUpper());
            }
            pDefaultFields.Add("FID");

            pDefaultFields.Add("LENGTH");
            pDefaultFields.Add("AREA");

            pDefaultFields.Add("SHAPE_LENGTH");
            pDefaultFields.Add("SHAPE_AREA");
            pDefaultFields.Add("SHAPE.LEN");
            pDefaultFields.Add("SHAPE.AREA");


            return pDefaultFields;
        }

        /// <summary>
        /// 判断输出要素类与输入参数的空间参考是否是是否不同。
        /// </summary>
        /// <param name="pOutSpatialReference">输出要素类的空间参考。</param>
        /// <param name="pInSpatialReference">输入参数。</param>
        /// <returns>是true，否false。</returns>
        private Boolean IsNeedProject(ISpatialReference pOutSpatialReference, ISpatialReference pInSpatialReference)
        {
            // Returns true only when both references are present and IClone.IsEqual finds them
            // different; a null on either side means no projection.
            if (pOutSpatialReference == null || pInSpatialReference == null) return false;

            ESRI.ArcGIS.esriSystem.IClone pCloneOut = pOutSpatialReference as ESRI.ArcGIS.esriSystem.IClone;
            ESRI.ArcGIS.esriSystem.IClone pCloneIn = pInSpatialReference as ESRI.ArcGIS.esriSystem.IClone;
            if (pCloneOut.IsEqual(pCloneIn)) return false;

            return true;
        }
        #endregion

        #region 静态方法
        /// <summary>
        /// 处理DataRow,使其返回的值符合转库需要
        /// </summary>
        /// <param name="row"></param>
        /// <param name="colname"></param>
        /// <returns></returns>
        public static string ValidateDataRow_S(DataRow row, string colname)
        {
            // Reads a column as text and maps DBNull to an empty string; all four readers throw
            // when the column is absent from the row.
            if (row[colname] != DBNull.Value)
            {
                return row[colname].ToString();
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// DBNull maps to int.MinValue, which CopyFeatures relies on to skip rows without an
        /// ErrorOldOID; other values go through Convert.ToInt32, so "12" gives 12 and non-numeric
        /// text throws.
        /// </summary>
        public static Int32 ValidateDataRow_N(DataRow row, string colname)
        {
            if (row[colname] != DBNull.Value)
            {
                return Convert.ToInt32(row[colname]);
            }
            else
            {
                return int.MinValue;
            }
        }
        public static Double ValidateDataRow_F(DataRow row, string colname)
        {
            if (row[colname] != DBNull.Value)
            {
                return Convert.ToDouble(row[colname]);
            }
            else
            {
                return double.MinValue;
            }
        }
        /// <summary>
        /// DBNull maps to DateTime.MinValue; other values go through Convert.ToDateTime and throw
        /// when they cannot be read as a date.
        /// </summary>
        public static DateTime ValidateDataRow_T(DataRow row, string colname)
        {
            if (row[colname] != DBNull.Value)
            {
                return Convert.ToDateTime(row[colname]);
            }
            else
            {
                return DateTime.MinValue;
            }
        }
        #endregion
    }
}
