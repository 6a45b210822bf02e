/*
 * Copies every record of a source simple feature class, annotation class or table into a target of
 * the same kind, inside an edit session on the target's workspace. Each copy method checks its
 * inputs and builds the list of shared non-system fields. It then starts editing and reads the
 * source through a search cursor while writing through a buffered insert cursor, flushing every
 * FlashTag records. Geometry is projected when both spatial references are known and differ, and
 * simple features can be clipped to the filter geometry. Progress, per-record failures and a final
 * TransferResult are raised through the four events, and StopEdit ends every run by saving or
 * discarding edits.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;

using ESRI.ArcGIS;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using System.Data;

using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 转换类[数据迁移过程中使用]
    /// </summary>
    public class DataTransfer
    {
        #region 事件声明

        /// <summary>
        /// One integer signature serves two purposes: OnProgressCountChange receives the total
        /// record count once, and OnProgressPositionChange receives the number of records read so
        /// far.
        /// </summary>
        public delegate void ProgressEventHandler(int iValue);
        /// <summary>
        /// 进度变化响应委托
        /// </summary>
        private ProgressEventHandler progressPositionChange;
        /// <summary>
        /// 进度变化响应委托
        /// </summary>
        private ProgressEventHandler progressCountChange;

        /// <summary>
        /// 复制失败的响应委托
        /// </summary>
        /// <param name="strFCName">源要素类名称</param>
        /// <param name="OID">错误的OID</param>
        /// <param name="ex">异常</param>
        public delegate void CopyErrorEventHandler(string strFCName, int OID, Exception ex);
        /// <summary>
        /// 复制失败的响应委托
        /// </summary>
        private CopyErrorEventHandler copyError;

        /// <summary>
        /// 复制结果的响应委托
        /// </summary>
        /// <param name="pResult">结果</param>
        public delegate void TransferResultEventHandler(TransferResult pResult);
        /// <summary>
        /// 复制结果的响应委托
        /// </summary>
        private TransferResultEventHandler transferEnd;

        /// <summary>
        /// 增加进度变化响应函数
        /// </summary>
        public event ProgressEventHandler OnProgressPositionChange
        {
            // The accessors lock on the instance so that handlers added or removed from several
            // threads at once do not overwrite each other's change to the multicast field.
            add { lock (this) { progressPositionChange += value; } }
            remove { lock (this) { progressPositionChange -= value; } }
        }
        /// <summary>
        /// 增加进度变化响应函数
        /// </summary>
        public event ProgressEventHandler OnProgressCountChange
        {
            add { lock (this) { progressCountChange += value; } }
            remove { lock (this) { progressCountChange -= value; } }
        }
        /// <summary>
        /// 增加复制失败的响应函数
        /// </summary>
        public event CopyErrorEventHandler OnCopyError
        {
            add { lock (this) { copyError += value; } }
            remove { lock (this) { copyError -= value; } }
        }
        /// <summary>
        /// 增加复制返回结果的响应函数
        /// </summary>
        public event TransferResultEventHandler TransferEnd
        {
            add { lock (this) { transferEnd += value; } }
            remove { lock (this) { transferEnd -= value; } }
        }

        #endregion

        #region 成员变量
        /// <summary>
        /// Counts inserted records between explicit flushes. CopyFeatures and CopyRows flush when
        /// their counter reaches this value or more, while CopyAnnotations flushes only when its
        /// counter equals it exactly.
        /// </summary>
        private int flashTag;    //每隔flashTag条记录写入到数据库文件中
        /// <summary>
        /// When true, CopyFeatures and CopyRows catch an insert failure, count it and carry on;
        /// CopyFeatures first retries the insert once after simplifying the shape. When false, an
        /// insert failure falls through to the method's outer catch and ends the whole copy.
        /// </summary>
        private bool isModifyError;    //发生错误的情况下是否自动修复几何图形
        #endregion

        #region 构造实例
        /// <summary>
        /// 构造实例
        /// </summary>
        public DataTransfer()
        {
            // 1000 records per flush and no geometry repair by default.
            flashTag = 1000;
            isModifyError = false;
        }
        #endregion

        #region 外部属性
        /// <summary>
        /// 数据库更新时间间隔（条数）
        /// </summary>
        public int FlashTag
        {
            get { return flashTag; }
            // The setter does not check the value. With zero or a negative number, the >= test in
            // CopyFeatures and CopyRows is true after every record, so each insert is flushed on
            // its own. The equality test in CopyAnnotations is never met in that case, so only its
            // final flush runs.
            set { flashTag = value; }
        }

        /// <summary>
        /// 是否发生错误的情况下是否自动修复几何图形
        /// </summary>
        public bool IsModifyError
        {
            get { return isModifyError; }
            set { isModifyError = value; }
        }
        #endregion

        #region 内部函数
        /// <summary>
        /// 复制要素类
        /// </summary>
        /// <param name="srcFC">输入源要素类（很重要：空间参考需要与输出参考一致）</param>
        /// <param name="trgFC">输出目标要素类</param>
        /// <param name="srcFilter">输入过滤器</param>
        /// <param name="IsNeedClip">是否进行掩膜处理</param>
        /// <param name="transferResult">复制结果</param>
        /// <returns>成功返回true,失败返回false</returns>
        public bool CopyFeatures(IFeatureClass srcFC, IFeatureClass trgFC, ISpatialFilter srcFilter, bool IsNeedClip, out TransferResult transferResult)
        {
            // The result is created and named before any check, so even an early rejection sends
            // TransferEnd a result carrying both class names and zero counts.
            transferResult = new TransferResult();
            String srcFCName = ((IDataset)srcFC).Name;
            String trgFCName = ((IDataset)trgFC).Name;
            transferResult.srcFCName = srcFCName;
            transferResult.trgFCName = trgFCName;

            // Only simple feature classes are accepted here; annotation classes go through
            // CopyAnnotations. A rejection returns false before any edit session is opened.
            if (srcFC.FeatureType != esriFeatureType.esriFTSimple || trgFC.FeatureType != esriFeatureType.esriFTSimple)
            {
                InvokeTransferResult(transferResult);
                return false;
            }
            // The source geometry is assigned directly to the target buffer's Shape, so both
            // classes must hold the same geometry type.
            if (srcFC.ShapeType != trgFC.ShapeType)   //ShapeType need to be consistant
            {
                InvokeTransferResult(transferResult);
                return false;
            }
            int copyNumber = 0;  //计算当前处理数
            int srcTotalNumber = 0;   //总数  
            int iComplete = 0;   //成功处理总数
            int iError = 0;      //失败处理总数
            // editreFresh counts records since the edit session was last saved and restarted.
            // copyNumber counts records since the last flush, and the two counters are reset
            // independently.
            int editreFresh = 0;
            ITopologicalOperator2 pTopologicalOperator = null;
            IGeoDataset srcGeoFC = ((IGeoDataset)srcFC);
            IGeoDataset trgGeoFC = ((IGeoDataset)trgFC);
            ISpatialReference srcSpatialReference = srcGeoFC.SpatialReference;
            ISpatialReference trgSpatialReference = trgGeoFC.SpatialReference;
            bool needProject = false;
            // A projection is considered only when neither reference is an
            // UnknownCoordinateSystem. Otherwise shapes are copied with their coordinates
            // unchanged.
            if (!(srcSpatialReference is UnknownCoordinateSystem) && !(trgSpatialReference is UnknownCoordinateSystem))
            {
                needProject = IsNeedProject(srcSpatialReference, trgSpatialReference);
            }


            // The list holds the uppercase names of non-system fields found in both classes with a
            // compatible type. Both classes were just checked to be simple, so the list is not
            // null here.
            ArrayList commonFields = GetCommonCustomFields(ref srcFC, ref trgFC);

            //编辑打开trgFC
            try
            {
                // StartEdit reuses or opens an edit session on the target's workspace and begins
                // an edit operation. If it fails, nothing has been written and the method returns
                // false.
                if (!StartEdit(trgFC))
                {
                    InvokeTransferResult(transferResult);
                    return false;
                }

                // 打开FC
                IFeatureBuffer pBatchBuffer = null;
                IFeature pFeature = null;
                IGeometry pOutGeometry = null;


                //trg各字段的值	
                int ifi = 0;
                string tmpFieldName;
                bool isContinue = false;

                // The cursor is non-recycling, so each fetched feature is its own object while its
                // shape and values are copied.
                IFeatureCursor sourceCursor = srcFC.Search(srcFilter, false);
                // The insert cursor is buffered, so inserted features are held until Flush. A
                // flush failure is therefore charged to the whole pending batch.
                IFeatureCursor targetCursor = trgFC.Insert(true);
                // The count uses the same filter as the search, so the total sent to
                // OnProgressCountChange matches the number of features the loop will read.
                srcTotalNumber = srcFC.FeatureCount(srcFilter);
                transferResult.totalFCount = srcTotalNumber;
                transferResult.startTime = DateTime.Now;
                IGeometry pFilterGeometry = null;
                if (srcFilter != null)
                {
                    // 如果没有空间过滤条件则同样不需要掩膜。
                    pFilterGeometry = srcFilter.Geometry;
                }
                // Clipping needs a filter geometry. Without one, the clip request is dropped and
                // features are copied whole.
                if (pFilterGeometry == null)
                {
                    IsNeedClip = false;
                }

                InvokeTransferCount(srcTotalNumber);
                pFeature = sourceCursor.NextFeature();
                while (pFeature != null)
                {
                    // iComplete counts every feature read, including ones that later fail. The
                    // number reported as completed is always iComplete minus iError.
                    isContinue = false;
                    copyNumber++;
                    iComplete++;
                    editreFresh++;
                    pBatchBuffer = trgFC.CreateFeatureBuffer();

                    // ShapeCopy gives a separate geometry, so the projection and the clip below do
                    // not alter the source feature.
                    pOutGeometry = pFeature.ShapeCopy;

                    if (needProject)
                    {
                        // Project changes the copied geometry in place into the target's
                        // coordinate system.
                        pOutGeometry.Project(trgSpatialReference);
                    }
                    if (IsNeedClip)
                    {
                        // GetNewGeometry returns the shape unchanged when the mask contains it.
                        // For lines and polygons that cross the mask it returns the part inside;
                        // for other types, or when the intersection fails, it returns null.
                        pOutGeometry = GetNewGeometry(pFilterGeometry, pOutGeometry);
                    }

                    try
                    {
                        // If the buffer rejects the geometry, the feature is counted as an error,
                        // reported with its OID and skipped. Its counters have already been
                        // advanced.
                        pBatchBuffer.Shape = pOutGeometry;
                    }
                    catch (Exception exp)
                    {
                        iError++;
                        if (copyError != null)
                        {
                            copyError(srcFCName, pFeature.OID, exp);
                        }
                        // Setting isContinue skips the field copy, the insert, and both the flush
                        // and restart checks for this feature. The loop still moves on to the next
                        // feature.
                        isContinue = true;
                    }
                    if (!isContinue)
                    {
                        //赋值
                        for (ifi = 0; ifi < commonFields.Count; ifi++)
                        {
                            // Each shared field is copied by name. A failure on one field is
                            // swallowed, so that field stays at its default while the feature is
                            // still inserted.
                            tmpFieldName = commonFields[ifi].ToString();
                            try
                            {
                                CopyFieldValueByName(ref pFeature, ref pBatchBuffer, tmpFieldName);
                            }
                            catch (Exception exp)
                            {
                            }
                        }

                        // In repair mode the first insert failure is not fatal. The shape is
                        // simplified and the insert is tried once more, and only a second failure
                        // counts as an error.
                        if (isModifyError)
                        {
                            try
                            {
                                targetCursor.InsertFeature(pBatchBuffer);
                            }
                            catch (Exception firstExp)
                            {
                                try
                                {
                                    // Setting IsKnownSimple to false makes Simplify run even on a
                                    // geometry already flagged as simple. The buffer's shape is
                                    // then simplified and the buffer is inserted again.
                                    pTopologicalOperator = pBatchBuffer.Shape as ITopologicalOperator2;
                                    pTopologicalOperator.IsKnownSimple = false;
                                    pTopologicalOperator.Simplify();
                                    targetCursor.InsertFeature(pBatchBuffer);
                                }
                                catch (Exception exp)
                                {
                                    iError++;
                                    if (copyError != null)
                                    {
                                        // The error reported is the original insert failure, not
                                        // the exception from the retry.
                                        copyError(srcFCName, pFeature.OID, firstExp);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without repair mode any insert failure reaches the outer catch,
                            // which discards the open edits and returns false.
                            targetCursor.InsertFeature(pBatchBuffer);
                        }

                        if (pBatchBuffer != null)
                        {
                            // Each buffer's COM reference is released right after its insert, so
                            // buffers do not pile up over a long copy.
                            if (Marshal.IsComObject(pBatchBuffer)) Marshal.ReleaseComObject(pBatchBuffer);
                        }

                        //批量提交;如果某处出错，则整个操作失败。
                        if (copyNumber >= flashTag)
                        {
                            // If a batch flush fails, the whole batch counts as errors, edits
                            // since the session last started are discarded, and the method returns
                            // false with a partial-success result. For example, with FlashTag
                            // 1000, a failure after 2000 features read and 3 earlier errors
                            // reports 2000 - (3 + 1000) = 997 completed.
                            try
                            {
                                targetCursor.Flush();
                            }
                            catch (Exception exp)
                            {
                                iError += flashTag;
                                if (copyError != null)
                                {
                                    copyError(srcFCName, pFeature.OID, exp);
                                }
                                transferResult.completeFCount = iComplete - iError;
                                transferResult.endTime = DateTime.Now;
                                transferResult.TransResultType = enumTransResultType.enumTransPartialSuccess;
                                InvokeTransferResult(transferResult);
                                // Discarding here loses only edits made since the last session
                                // restart; batches saved at an earlier 40000-record restart stay
                                // in the target.
                                StopEdit(trgFC, false);
                                if (Marshal.IsComObject(sourceCursor)) Marshal.ReleaseComObject(sourceCursor);
                                if (Marshal.IsComObject(targetCursor)) Marshal.ReleaseComObject(targetCursor);
                                return false;
                            }

                            // Progress is raised only after a successful flush, with the number of
                            // features read so far.
                            InvokeTransferProgress(iComplete);
                            copyNumber = 0;		//此次提交完毕
                        }

                        // On the 40001st feature since the last restart, the pending inserts are
                        // flushed and the session is saved and reopened with a fresh insert
                        // cursor. A later failure can then discard at most the features written
                        // since this point.
                        if (editreFresh > 40000)
                        {
                            try
                            {
                                targetCursor.Flush();
                                // The flush has emptied the buffer, so the batch counter starts
                                // over along with the new cursor.
                                copyNumber = 0;
                                // The old insert cursor is released before the session is stopped.
                                // A new one is opened only after StartEdit has begun the next
                                // session.
                                if (Marshal.IsComObject(targetCursor)) Marshal.ReleaseComObject(targetCursor);
                                StopEdit(trgFC, true);
                                StartEdit(trgFC);
                                targetCursor = null;
                                targetCursor = trgFC.Insert(true);
                                editreFresh = 0;
                            }
                            catch(Exception ex)
                            {
                                // A failure during the restart is only logged and the copy goes
                                // on. editreFresh is reset only as the last step of the try block,
                                // so the restart is attempted again on the next feature.
                                LogHelper.Error.Append(ex);
                            }
                        }
                    }
                    // The next feature is fetched at the end of each pass, including passes where
                    // the current feature was skipped.
                    pFeature = sourceCursor.NextFeature();
                }

                //若此次提交未完成则完成最后一次提交
                if (copyNumber > 0)
                {
                    // The final partial batch is flushed here. On failure, all copyNumber pending
                    // features count as errors, and cleanup and the return value match a failed
                    // batch flush.
                    try
                    {
                        targetCursor.Flush();
                    }
                    catch (Exception exp)
                    {
                        iError += copyNumber;
                        if (copyError != null)
                        {
                            copyError(srcFCName, pFeature.OID, exp);
                        }
                        transferResult.completeFCount = iComplete - iError;
                        transferResult.endTime = DateTime.Now;
                        transferResult.TransResultType = enumTransResultType.enumTransPartialSuccess;
                        InvokeTransferResult(transferResult);
                        StopEdit(trgFC, false);
                        if (Marshal.IsComObject(sourceCursor)) Marshal.ReleaseComObject(sourceCursor);
                        if (Marshal.IsComObject(targetCursor)) Marshal.ReleaseComObject(targetCursor);
                        return false;
                    }
                }
                // On the normal path, edits are saved, both cursors are released and a final
                // progress value equal to the number of features read is raised.
                StopEdit(trgFC, true);
                if (Marshal.IsComObject(sourceCursor)) Marshal.ReleaseComObject(sourceCursor);
                if (Marshal.IsComObject(targetCursor)) Marshal.ReleaseComObject(targetCursor);
                InvokeTransferProgress(iComplete);
            }
            catch (Exception exp)
            {
                // Failures not handled per feature end up here, such as an insert without repair
                // mode or a cursor error. Edits since the last session start are discarded and the
                // error is reported with OID -1.
                StopEdit(trgFC, false);
                if (copyError != null)
                {
                    copyError(srcFCName, -1, exp);
                }
                transferResult.endTime = DateTime.Now;
                transferResult.completeFCount = iComplete - iError;
                transferResult.TransResultType = enumTransResultType.enumTransPartialSuccess;
                InvokeTransferProgress(iComplete);
                InvokeTransferResult(transferResult);
                return false;
            }
            // Reaching this point returns true even if some features failed. For example, 500
            // features read with 2 shape errors gives completeFCount 498 and CompleteWithError;
            // only zero errors gives CompleteSuccess.
            transferResult.endTime = DateTime.Now;
            transferResult.completeFCount = iComplete - iError;
            if (iError == 0)
            {
                transferResult.TransResultType = enumTransResultType.enumTransCompleteSuccess;
            }
            else
            {
                transferResult.TransResultType = enumTransResultType.enumTransCompleteWithError;
            }
            InvokeTransferResult(transferResult);
            return true;
        }

        /// <summary>
        /// 复制非空间要素类
        /// </summary>
        /// <param name="srcFC">输入源要素类</param>
        /// <param name="trgFC">输出目标要素类</param>
        /// <param name="transferResult">复制结果</param>
        /// <returns>成功返回true,失败返回false</returns>
        public bool CopyRows(ITable srcFC, ITable trgFC, out TransferResult transferResult)
        {
            // This follows the same steps as CopyFeatures without geometry. There is no
            // feature-type check, projection or clip, and every row is copied because the search
            // has no filter.
            transferResult = new TransferResult();
            String srcFCName = ((IDataset)srcFC).Name;
            String trgFCName = ((IDataset)trgFC).Name;
            transferResult.srcFCName = srcFCName;
            transferResult.trgFCName = trgFCName;

            int copyNumber = 0;  //计算当前处理数
            int srcTotalNumber = 0;   //总数  
            int iComplete = 0;   //成功处理总数
            int iError = 0;      //失败处理总数
            int editreFresh = 0;

            // For tables every field counts as custom, including system fields such as the object
            // ID. CopyFieldValueByName skips any whose target field is not editable.
            ArrayList commonFields = GetCommonCustomFields(ref srcFC, ref trgFC);

            //编辑打开trgFC
            try
            {
                if (!StartEdit(trgFC))
                {
                    InvokeTransferResult(transferResult);
                    return false;
                }

                // 打开FC
                IRowBuffer pBatchBuffer = null;
                IRow pRow = null;


                //trg各字段的值	
                int ifi = 0;
                string tmpFieldName;
                bool isContinue = false;

                // A null query filter selects all rows, and RowCount(null) gives the matching
                // total for the progress range.
                ICursor sourceCursor = srcFC.Search(null, false);
                ICursor targetCursor = trgFC.Insert(true);
                srcTotalNumber = srcFC.RowCount(null);
                transferResult.totalFCount = srcTotalNumber;
                transferResult.startTime = DateTime.Now;

                InvokeTransferCount(srcTotalNumber);
                pRow = sourceCursor.NextRow();
                while (pRow != null)
                {
                    // isContinue is never set to true in this loop, so the block below always
                    // runs.
                    isContinue = false;
                    copyNumber++;
                    iComplete++;
                    editreFresh++;
                    pBatchBuffer = trgFC.CreateRowBuffer();

                    if (!isContinue)
                    {
                        //赋值
                        for (ifi = 0; ifi < commonFields.Count; ifi++)
                        {
                            tmpFieldName = commonFields[ifi].ToString();
                            try
                            {
                                CopyFieldValueByName(ref pRow, ref pBatchBuffer, tmpFieldName);
                            }
                            catch (Exception exp)
                            {
                                
                            }
                        }

                        // In repair mode a failed row insert is counted and reported without a
                        // retry, since rows have no geometry to simplify.
                        if (isModifyError)
                        {
                            try
                            {
                                targetCursor.InsertRow(pBatchBuffer);
                            }
                            catch (Exception exp)
                            {
                                iError++;
                                if (copyError != null)
                                {
                                    copyError(srcFCName, pRow.OID, exp);
                                }
                                
                            }
                        }
                        else
                        {
                            // Without repair mode an insert failure goes to the outer catch and
                            // ends the copy with edits discarded.
                            targetCursor.InsertRow(pBatchBuffer);
                        }

                        if (pBatchBuffer != null)
                        {
                            if (Marshal.IsComObject(pBatchBuffer)) Marshal.ReleaseComObject(pBatchBuffer);
                        }

                        //批量提交;如果某处出错，则整个操作失败。
                        if (copyNumber >= flashTag)
                        {
                            // A failed batch flush is handled as in CopyFeatures: FlashTag errors
                            // are added, the session ends without saving, and the method returns
                            // false.
                            try
                            {
                                targetCursor.Flush();
                            }
                            catch (Exception exp)
                            {
                                iError += flashTag;
                                if (copyError != null)
                                {
                                    copyError(srcFCName, pRow.OID, exp);
                                }
                                transferResult.completeFCount = iComplete - iError;
                                transferResult.endTime = DateTime.Now;
                                transferResult.TransResultType = enumTransResultType.enumTransPartialSuccess;
                                InvokeTransferResult(transferResult);
                                StopEdit(trgFC, false);
                                if (Marshal.IsComObject(sourceCursor)) Marshal.ReleaseComObject(sourceCursor);
                                if (Marshal.IsComObject(targetCursor)) Marshal.ReleaseComObject(targetCursor);
                                return false;
                            }

                            InvokeTransferProgress(iComplete);
                            copyNumber = 0;		//此次提交完毕
                        }

                        // The session is saved and restarted on the 40001st row, as in
                        // CopyFeatures. A failure is logged and the restart is retried on the next
                        // row.
                        if (editreFresh > 40000)
                        {
                            try
                            {
                                targetCursor.Flush();
                                copyNumber = 0;
                                if (Marshal.IsComObject(targetCursor)) Marshal.ReleaseComObject(targetCursor);
                                StopEdit(trgFC, true);
                                StartEdit(trgFC);
                                targetCursor = null;
                                targetCursor = trgFC.Insert(true);
                                editreFresh = 0;
                            }
                            catch(Exception ex)
                            {
                                LogHelper.Error.Append(ex);
                            }
                        }
                    }
                    pRow = sourceCursor.NextRow();
                }

                //若此次提交未完成则完成最后一次提交
                if (copyNumber > 0)
                {
                    // The remaining unflushed rows are written here. On failure, copyNumber errors
                    // are added and the method returns false.
                    try
                    {
                        targetCursor.Flush();
                    }
                    catch (Exception exp)
                    {
                        iError += copyNumber;
                        if (copyError != null)
                        {
                            copyError(srcFCName, pRow.OID, exp);
                        }
                        transferResult.completeFCount = iComplete - iError;
                        transferResult.endTime = DateTime.Now;
                        transferResult.TransResultType = enumTransResultType.enumTransPartialSuccess;
                        InvokeTransferResult(transferResult);
                        StopEdit(trgFC, false);
                        if (Marshal.IsComObject(sourceCursor)) Marshal.ReleaseComObject(sourceCursor);
                        if (Marshal.IsComObject(targetCursor)) Marshal.ReleaseComObject(targetCursor);
                        return false;
                    }
                }
                // On the normal path, edits are saved, the cursors are released and final progress
                // is raised.
                StopEdit(trgFC, true);
                if (Marshal.IsComObject(sourceCursor)) Marshal.ReleaseComObject(sourceCursor);
                if (Marshal.IsComObject(targetCursor)) Marshal.ReleaseComObject(targetCursor);
                InvokeTransferProgress(iComplete);
            }
            catch (Exception exp)
            {
                // Any unhandled failure discards the open edits and reports OID -1 with a
                // partial-success result.
                StopEdit(trgFC, false);
                if (copyError != null)
                {
                    copyError(srcFCName, -1, exp);
                }
                transferResult.endTime = DateTime.Now;
                transferResult.completeFCount = iComplete - iError;
                transferResult.TransResultType = enumTransResultType.enumTransPartialSuccess;
                InvokeTransferProgress(iComplete);
                InvokeTransferResult(transferResult);
                return false;
            }
            // The result counts and type are set the same way as in CopyFeatures, and true is
            // returned even when iError is above zero.
            transferResult.endTime = DateTime.Now;
            transferResult.completeFCount = iComplete - iError;
            if (iError == 0)
            {
                transferResult.TransResultType = enumTransResultType.enumTransCompleteSuccess;
            }
            else
            {
                transferResult.TransResultType = enumTransResultType.enumTransCompleteWithError;
            }
            InvokeTransferResult(transferResult);
            return true;
        }

        /// <summary>
        /// 更新OID字段值
        /// </summary>
        private void updataOIDValue(ref ESRI.ArcGIS.Geodatabase.IFeature srcFeature, ref ESRI.ArcGIS.Geodatabase.IFeatureBuffer desFeature)
        {
            // When the target buffer has a field named OldOID and the source feature has an object
            // ID, the source's OID is written into it. Any failure is logged and leaves the buffer
            // unchanged.
            try
            {
                int fieldIndex = desFeature.Fields.FindField("OldOID");
                if (fieldIndex != -1)
                {
                    if (srcFeature.HasOID == true)
                    {
                        desFeature.set_Value(fieldIndex, srcFeature.OID);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }
        /// <summary>
        /// 复制注记
        /// </summary>
        /// <param name="srcFC">输入源要素类</param>
        /// <param name="trgFC">输出目标要素类</param>
        /// <param name="transferResult">复制结果</param>
        /// <returns>成功返回true,失败返回false</returns>
        public bool CopyAnnotations(IFeatureClass srcFC, IFeatureClass trgFC, ISpatialFilter srcFilter, out TransferResult transferResult)
        {
            // The name-only result is prepared first so that the type rejection below can still
            // raise TransferEnd.
            transferResult = new TransferResult();
            String srcFCName = ((IDataset)srcFC).Name;
            String trgFCName = ((IDataset)trgFC).Name;
            transferResult.srcFCName = srcFCName;
            transferResult.trgFCName = trgFCName;

            //确保输入的都是注记图层
            if (srcFC.FeatureType != esriFeatureType.esriFTAnnotation || trgFC.FeatureType != esriFeatureType.esriFTAnnotation)
            {
                // Both classes must be annotation classes, because each source feature is read as
                // an IAnnotationFeature and its element is placed on the target buffer.
                InvokeTransferResult(transferResult);
                return false;
            }

            //进行空间参考的判断以及投影
            IGeoDataset srcGeoFC = ((IGeoDataset)srcFC);
            // Projection follows the same rule as CopyFeatures: it is used only when both
            // references are known and IsNeedProject finds them unequal.
            IGeoDataset trgGeoFC = ((IGeoDataset)trgFC);
            ISpatialReference srcSpatialReference = srcGeoFC.SpatialReference;
            ISpatialReference trgSpatialReference = trgGeoFC.SpatialReference;
            bool needProject = false;
            if (!(srcSpatialReference is UnknownCoordinateSystem) && !(trgSpatialReference is UnknownCoordinateSystem))
            {
                needProject = IsNeedProject(srcSpatialReference, trgSpatialReference);
            }

            int srcTotalNumber = 0;
            int iComplete = 0;
            int copyNumber = 0;
            int iError = 0;      //失败处理总数

            //取得注记对象
            IFeatureBuffer pBatchBuffer = null;                 //必要的
            IFeature pFeature;                                  //必要的
            IAnnotationFeature preAnnoFeature;                  //必要的
            IElement resultEle = null;
            IElement preEle = null;
            IClone pClone;
            try
            {
                if (!StartEdit(trgFC))
                {
                    InvokeTransferResult(transferResult);
                    return false;
                }

                // The field list is built after the session starts here. For annotation classes
                // the excluded set comes from the standard annotation class's required fields.
                ArrayList commonFields = GetCommonCustomFields(ref srcFC, ref trgFC);

                IFeatureCursor sourceCursor;
                sourceCursor = srcFC.Search(srcFilter, false);
                IFeatureCursor insertCursor;
                insertCursor = trgFC.Insert(true);
                srcTotalNumber = srcFC.FeatureCount(srcFilter);
                transferResult.totalFCount = srcTotalNumber;
                transferResult.startTime = DateTime.Now;

                InvokeTransferCount(srcTotalNumber);
                pFeature = sourceCursor.NextFeature();
                // There is no FlashTag-based session restart in this loop, so the whole copy runs
                // in one edit session.
                while (pFeature != null)
                {
                    copyNumber++;
                    iComplete++;
                    // Annotation features expose their text or graphic through an element, which
                    // is what gets transferred to the target.
                    preAnnoFeature = ((IAnnotationFeature)(pFeature));
                    // Features whose Annotation is null are not written, but they were already
                    // counted in iComplete.
                    resultEle = preAnnoFeature.Annotation;

                    //source空间参考和target不同，需要转换,将之前的Element作为目标
                    if (resultEle != null)
                    {
                        pBatchBuffer = trgFC.CreateFeatureBuffer();

                        if (needProject)
                        {
                            // The element is cloned before projecting, so the projection works on
                            // a separate element rather than the one held by the source feature.
                            pClone = (IClone)resultEle;
                            preEle = (IElement)pClone.Clone();
                            preEle.Geometry.Project(trgSpatialReference);
                        }
                        else
                        {
                            // With matching references, the source's own element is assigned to
                            // the buffer.
                            preEle = resultEle;
                        }
                        ((IAnnotationFeature)pBatchBuffer).Annotation = preEle;
                        // Shared fields are copied after the element is set. A failure on one
                        // field is swallowed, as in CopyFeatures.
                        for (int ifi = 0; ifi < commonFields.Count; ifi++)
                        {
                            string tmpFieldName = commonFields[ifi].ToString();
                            try
                            {
                                CopyFieldValueByName(ref pFeature, ref pBatchBuffer, tmpFieldName);
                            }
                            catch (Exception exp)
                            {
                                
                            }
                        }

                        try
                        {
                            // Here every insert failure is caught and counted, whatever
                            // IsModifyError is set to.
                            insertCursor.InsertFeature(pBatchBuffer);
                        }
                        catch (Exception exp)
                        {
                            iError++;
                            if (copyError != null)
                            {
                                copyError(srcFCName, pFeature.OID, exp);
                            }
                        }

                        //批量提交;如果某处出错，则整个操作失败。
                        if (copyNumber == flashTag)
                        {
                            // A failed flush adds FlashTag errors, discards the session's edits
                            // and returns false with a partial-success result.
                            try
                            {
                                insertCursor.Flush();
                            }
                            catch (Exception exp)
                            {
                                iError += flashTag;
                                if (copyError != null)
                                {
                                    copyError(srcFCName, pFeature.OID, exp);
                                }
                                transferResult.completeFCount = iComplete - iError;
                                transferResult.endTime = DateTime.Now;
                                transferResult.TransResultType = enumTransResultType.enumTransPartialSuccess;
                                InvokeTransferResult(transferResult);
                                StopEdit(trgFC, false);
                                if (Marshal.IsComObject(sourceCursor)) Marshal.ReleaseComObject(sourceCursor);
                                if (Marshal.IsComObject(insertCursor)) Marshal.ReleaseComObject(insertCursor);
                                return false;
                            }

                            InvokeTransferProgress(iComplete);
                            copyNumber = 0;		//此次提交完毕
                        }
                    }

                    pFeature = sourceCursor.NextFeature();
                }

                //若此次提交未完成则完成最后一次提交
                if (copyNumber > 0)
                {
                    // The last partial batch is flushed. On failure, copyNumber errors are added
                    // and the method returns false.
                    try
                    {
                        insertCursor.Flush();
                    }
                    catch (Exception exp)
                    {
                        iError += copyNumber;
                        if (copyError != null)
                        {
                            copyError(srcFCName, pFeature.OID, exp);
                        }
                        transferResult.completeFCount = iComplete - iError;
                        transferResult.endTime = DateTime.Now;
                        transferResult.TransResultType = enumTransResultType.enumTransPartialSuccess;
                        InvokeTransferResult(transferResult);
                        StopEdit(trgFC, false);
                        if (Marshal.IsComObject(sourceCursor)) Marshal.ReleaseComObject(sourceCursor);
                        if (Marshal.IsComObject(insertCursor)) Marshal.ReleaseComObject(insertCursor);
                        return false;
                    }
                }
                // On the normal path, edits are saved, both cursors are released and final
                // progress is raised.
                StopEdit(trgFC, true);
                if (Marshal.IsComObject(sourceCursor)) Marshal.ReleaseComObject(sourceCursor);
                if (Marshal.IsComObject(insertCursor)) Marshal.ReleaseComObject(insertCursor);
                InvokeTransferProgress(iComplete);
            }
            catch (Exception exp)
            {
                // Unlike the other copy methods, the result is raised before the final progress
                // here. Both are still raised, and the error is reported with OID -1.
                StopEdit(trgFC, false);
                if (copyError != null)
                {
                    copyError(srcFCName, -1, exp);
                }
                transferResult.endTime = DateTime.Now;
                transferResult.completeFCount = iComplete - iError;
                transferResult.TransResultType = enumTransResultType.enumTransPartialSuccess;
                InvokeTransferResult(transferResult);
                InvokeTransferProgress(iComplete);
                return false;
            }
            // The result is typed by the error count, and true is returned whether or not errors
            // occurred.
            transferResult.endTime = DateTime.Now;
            transferResult.completeFCount = iComplete - iError;
            if (iError == 0)
            {
                transferResult.TransResultType = enumTransResultType.enumTransCompleteSuccess;
            }
            else
            {
                transferResult.TransResultType = enumTransResultType.enumTransCompleteWithError;
            }
            InvokeTransferResult(transferResult);
            return true;
        }

        /// <summary>
        /// 编辑开始
        /// </summary>
        /// <param name="trgFC">目标要素类</param>
        /// <returns>是否可以开启编辑</returns>
        private bool StartEdit(IFeatureClass trgFC)
        {
            // An existing session on the target's workspace is reused. Otherwise one is started,
            // and an edit operation is then always begun, which StopEdit later closes. A false
            // return means no session could be started and no operation was begun.
            IDataset insertDataset = (IDataset)trgFC;
            IWorkspace insertWorkspace = insertDataset.Workspace;
            if (insertWorkspace == null)
            {
                return false;
            }
            IFeatureWorkspace insertFWorkspace = insertWorkspace as IFeatureWorkspace;
            IWorkspaceEdit LpWorkspaceEdit = insertFWorkspace as IWorkspaceEdit;
            // The session may already be open, for example from the caller or from a restart
            // inside a copy loop. In that case only a new edit operation is started.
            if (!LpWorkspaceEdit.IsBeingEdited())
            {
                IVersionedObject version = insertDataset as IVersionedObject;
                // A dataset that is not registered as versioned first tries a versioned multiuser
                // session where the workspace supports one. Every other path, including a failed
                // attempt, uses StartEditing(false), which opens a session without undo/redo.
                if (version == null || !version.IsRegisteredAsVersioned)
                {
                    IMultiuserWorkspaceEdit multiSession = insertFWorkspace as IMultiuserWorkspaceEdit;
                    if (multiSession != null)
                    {
                        if (multiSession.SupportsMultiuserEditSessionMode(esriMultiuserEditSessionMode.esriMESMVersioned))
                        {
                            try
                            {
                                multiSession.StartMultiuserEditing(esriMultiuserEditSessionMode.esriMESMVersioned);
                            }
                            catch (Exception)
                            {
                                LpWorkspaceEdit.StartEditing(false);
                            }
                        }
                        else
                        {
                            LpWorkspaceEdit.StartEditing(false);
                        }
                    }
                    else
                    {
                        LpWorkspaceEdit.StartEditing(false);
                    }
                }
                else
                {
                    LpWorkspaceEdit.StartEditing(false);
                }
                // The session is checked again, because the start calls above can return without
                // actually opening one.
                if (!LpWorkspaceEdit.IsBeingEdited())
                {
                    return false;
                }
            }
            // The edit operation is begun whether the session was just opened or reused.
            LpWorkspaceEdit.StartEditOperation();

            return true;
        }

        /// <summary>
        /// 编辑开始
        /// </summary>
        /// <param name="trgFC">目标要素类</param>
        /// <returns>是否可以开启编辑</returns>
        private bool StartEdit(ITable trgFC)
        {
            // This overload for tables follows the same steps as the feature class overload.
            IDataset insertDataset = (IDataset)trgFC;
            IWorkspace insertWorkspace = insertDataset.Workspace;
            if (insertWorkspace == null)
            {
                return false;
            }
            IFeatureWorkspace insertFWorkspace = insertWorkspace as IFeatureWorkspace;
            IWorkspaceEdit LpWorkspaceEdit = insertFWorkspace as IWorkspaceEdit;
            if (!LpWorkspaceEdit.IsBeingEdited())
            {
                IVersionedObject version = insertDataset as IVersionedObject;
                if (version == null || !version.IsRegisteredAsVersioned)
                {
                    IMultiuserWorkspaceEdit multiSession = insertFWorkspace as IMultiuserWorkspaceEdit;
                    if (multiSession != null)
                    {
                        if (multiSession.SupportsMultiuserEditSessionMode(esriMultiuserEditSessionMode.esriMESMVersioned))
                        {
                            try
                            {
                                multiSession.StartMultiuserEditing(esriMultiuserEditSessionMode.esriMESMVersioned);
                            }
                            catch (Exception)
                            {
                                LpWorkspaceEdit.StartEditing(false);
                            }
                        }
                        else
                        {
                            LpWorkspaceEdit.StartEditing(false);
                        }
                    }
                    else
                    {
                        LpWorkspaceEdit.StartEditing(false);
                    }
                }
                else
                {
                    LpWorkspaceEdit.StartEditing(false);
                }
                if (!LpWorkspaceEdit.IsBeingEdited())
                {
                    return false;
                }
            }
            LpWorkspaceEdit.StartEditOperation();

            return true;
        }

        /// <summary>
        /// 编辑结束
        /// </summary>
        /// <param name="trgFC">目标要素类</param>
        /// <param name="isSave">是否保存</param>
        private void StopEdit(IFeatureClass trgFC, bool isSave)
        {
            // If the workspace is being edited, the edit operation and session are closed, and
            // edits are saved or discarded according to isSave. Errors from stopping are logged,
            // then the workspace is compacted where possible.
            IDataset insertDataset = (IDataset)trgFC;
            IWorkspace insertWorkspace = insertDataset.Workspace;
            if (insertWorkspace == null)
            {
                return;
            }
            IWorkspaceEdit LpWorkspaceEdit = null;
            IFeatureWorkspace insertFWorkspace = insertWorkspace as IFeatureWorkspace;
            LpWorkspaceEdit = insertFWorkspace as IWorkspaceEdit;
            // With no active session there is nothing to close and compaction is skipped.
            if (LpWorkspaceEdit.IsBeingEdited())
            {
                try
                {
                    LpWorkspaceEdit.StopEditOperation();
                    LpWorkspaceEdit.StopEditing(isSave);
                }
                catch (Exception e)
                {
                    LogHelper.Error.Append(e);
                }
                finally
                {
                    // Compaction runs in finally, so it is attempted even when stopping the
                    // session failed. Any failure there, including a workspace that does not
                    // support compaction, is ignored.
                    IDatabaseCompact compact = insertWorkspace as IDatabaseCompact;
                    try
                    {
                        if (compact.CanCompact())
                        {
                            compact.Compact();
                        }
                    }
                    catch
                    { }
                }
            }
        }

        /// <summary>
        /// 编辑结束
        /// </summary>
        /// <param name="trgFC">目标要素类</param>
        /// <param name="isSave">是否保存</param>
        private void StopEdit(ITable trgFC, bool isSave)
        {
            // This overload for tables follows the same steps as the feature class overload.
            IDataset insertDataset = (IDataset)trgFC;
            IWorkspace insertWorkspace = insertDataset.Workspace;
            if (insertWorkspace == null)
            {
                return;
            }
            IWorkspaceEdit LpWorkspaceEdit = null;
            IFeatureWorkspace insertFWorkspace = insertWorkspace as IFeatureWorkspace;
            LpWorkspaceEdit = insertFWorkspace as IWorkspaceEdit;
            if (LpWorkspaceEdit.IsBeingEdited())
            {
                try
                {
                    LpWorkspaceEdit.StopEditOperation();
                    LpWorkspaceEdit.StopEditing(isSave);
                }
                catch (Exception e)
                {
                    LogHelper.Error.Append(e);
                }
                finally
                {
                    IDatabaseCompact compact = insertWorkspace as IDatabaseCompact;
                    try
                    {
                        if (compact.CanCompact())
                        {
                            compact.Compact();
                        }
                    }
                    catch
                    { }
                }
            }
        }

        /// <summary>
        /// 响应返回结果事件
        /// </summary>
        /// <param name="transferResult"></param>
        private void InvokeTransferResult(TransferResult transferResult)
        {
            // TransferEnd is raised only when a handler is attached. Every exit of the copy
            // methods passes through here.
            if (transferEnd != null)
            {
                transferEnd(transferResult);
            }
        }

        /// <summary>
        /// 响应进度条进度改变事件
        /// </summary>
        /// <param name="iValue"></param>
        private void InvokeTransferProgress(int iValue)
        {
            // This raises OnProgressPositionChange with the number of records read so far.
            if (progressPositionChange != null)
            {
                progressPositionChange(iValue);
            }
        }

        /// <summary>
        /// 响应进度条范围改变事件
        /// </summary>
        /// <param name="count"></param>
        private void InvokeTransferCount(int count)
        {
            // This raises OnProgressCountChange with the total that sets the progress range, once
            // per copy before the loop.
            if (progressCountChange != null)
            {
                progressCountChange(count);
            }
        }

        /// <summary>
        /// 根据掩膜图层的某个要素类获取要素的新的几何信息
        /// </summary>
        /// <param name="maskGeometry"></param>
        /// <param name="featureShape"></param>
        /// <returns></returns>
        private IGeometry GetNewGeometry(IGeometry maskGeometry, IGeometry featureShape)
        {
            // A shape lying wholly inside the mask is returned as the same object. Otherwise only
            // the part inside the mask is kept. For example, a polyline half inside a polygon mask
            // comes back as just its inner half.
            IRelationalOperator pRelOperator = (IRelationalOperator)maskGeometry;
            if (pRelOperator.Contains(featureShape))
            {
                return featureShape;
            }
            IGeometry resultGeometry = null;
            ITopologicalOperator pTopoOperator = null;
            if (featureShape is ITopologicalOperator)
            {
                pTopoOperator = (ITopologicalOperator)featureShape;
            }
            if (pTopoOperator == null)
            {
                // A geometry that does not implement ITopologicalOperator cannot be intersected,
                // so null is returned.
                return resultGeometry;
            }
            if (featureShape is IPolyline)
            {
                try
                {
                    // Asking for one-dimensional output keeps the result a polyline. Any points
                    // where the line only touches the mask boundary are dropped.
                    resultGeometry = pTopoOperator.Intersect(maskGeometry, esriGeometryDimension.esriGeometry1Dimension);
                }
                catch
                {
                    resultGeometry = null;
                }
                return resultGeometry;
            }
            if (featureShape is IPolygon)
            {
                try
                {
                    // Asking for two-dimensional output keeps the result a polygon.
                    resultGeometry = pTopoOperator.Intersect(maskGeometry, esriGeometryDimension.esriGeometry2Dimension);
                }
                catch
                {
                    resultGeometry = null;
                }
                return resultGeometry;
            }
            // Any other geometry type that is not wholly inside the mask returns null.
            return null;
        }

        /// <summary>
        /// 根据名称复制数据
        /// </summary>
        /// <param name="srcFeature"></param>
        /// <param name="desFeature"></param>
        /// <param name="pName"></param>
        private void CopyFieldValueByName(ref IFeature srcFeature, ref IFeatureBuffer desFeature, string pName)
        {
            // A field missing from the source copies nothing.
            int iSrcIndex = srcFeature.Fields.FindField(pName);
            if (iSrcIndex == -1)
            {
                return;
            }
            object oValue = srcFeature.get_Value(iSrcIndex);

            //注意shape.len更名
            int iDesIndex = desFeature.Fields.FindField(pName);
            // When the exact name is missing in the target, the length and area field names are
            // swapped between the underscore and dotted forms and looked up again. For example, a
            // source SHAPE_AREA value goes to a target SHAPE.AREA field.
            if (iDesIndex == -1)
            {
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

                iDesIndex = desFeature.Fields.FindField(pName);
            }

            if (iDesIndex == -1)
            {
                return;
            }
            IField pField;
            pField = desFeature.Fields.get_Field(iDesIndex);
            if (pField.Editable == true)
            {
                // Values are written only into editable target fields. DBNull source values are
                // skipped, so the target keeps its default.
                if (Convert.IsDBNull(oValue) == true)
                {
                    return;
                }
                desFeature.set_Value(iDesIndex, oValue);
            }
        }

        /// <summary>
        /// 根据名称复制数据
        /// </summary>
        /// <param name="srcFeature"></param>
        /// <param name="desFeature"></param>
        /// <param name="pName"></param>
        private void CopyFieldValueByName(ref IRow srcFeature, ref IRowBuffer desFeature, string pName)
        {
            // Unlike the feature overload, no alternative names are tried. The value goes only to
            // a target field with the same name.
            int iSrcIndex = srcFeature.Fields.FindField(pName);
            if (iSrcIndex == -1)
            {
                return;
            }
            object oValue = srcFeature.get_Value(iSrcIndex);

            int iDesIndex = desFeature.Fields.FindField(pName);
            if (iDesIndex == -1)
            {
                iDesIndex = desFeature.Fields.FindField(pName);
            }

            if (iDesIndex == -1)
            {
                return;
            }
            IField pField = desFeature.Fields.get_Field(iDesIndex);
            if (pField.Editable == true)
            {
                if (Convert.IsDBNull(oValue) == true)
                {
                    return;
                }
                desFeature.set_Value(iDesIndex, oValue);
            }
        }

        /// <summary>
        /// 获取到公共的自定义字段
        /// </summary>
        /// <param name="srcClass"></param>
        /// <param name="desClass"></param>
        /// <returns></returns>
        private ArrayList GetCommonCustomFields(ref IFeatureClass srcClass, ref IFeatureClass desClass)
        {
            // Classes of different feature types share no custom fields, so null is returned.
            if (srcClass.FeatureType != desClass.FeatureType)
            {
                return null;
            }
            ArrayList sourceFields = GetCustomizeFields(ref srcClass);
            ArrayList desFields = GetCustomizeFields(ref desClass);
            if (sourceFields == null || desFields == null)
            {
                return null;
            }
            ArrayList resultFields = new ArrayList();

            IField sourceField = null;
            IField desField = null;
            for (int i = 0; i < sourceFields.Count; i++)
            {
                string tmpFieldName = sourceFields[i].ToString();
                // A name counts as shared only if it appears in both uppercase lists and the types
                // agree.
                if (desFields.Contains(tmpFieldName.ToUpper()))
                {
                    // 整型字段可以转换为双精度字段
                    sourceField = GetFieldByFieldName(tmpFieldName, ref srcClass);
                    desField = GetFieldByFieldName(tmpFieldName, ref desClass);
                    if (sourceField.Type == desField.Type)
                    {
                        resultFields.Add(tmpFieldName);
                    }
                    else
                    {
                        // One type change is allowed: an integer source field may fill a double
                        // target. For example, an integer CODE source with a double CODE target is
                        // kept, but a double source with an integer target is dropped.
                        if ((sourceField.Type == esriFieldType.esriFieldTypeInteger && desField.Type == esriFieldType.esriFieldTypeDouble))
                        {
                            resultFields.Add(tmpFieldName);
                        }
                    }
                }
            }
            return resultFields;
        }

        /// <summary>
        /// 获取到公共的自定义字段
        /// </summary>
        /// <param name="srcClass"></param>
        /// <param name="desClass"></param>
        /// <returns></returns>
        private ArrayList GetCommonCustomFields(ref ITable srcClass, ref ITable desClass)
        {
            // Table fields are not filtered against any default set, so every same-named field
            // with a compatible type is shared.
            ArrayList sourceFields = GetCustomizeFields(ref srcClass);
            ArrayList desFields = GetCustomizeFields(ref desClass);
            if (sourceFields == null || desFields == null)
            {
                return null;
            }
            ArrayList resultFields = new ArrayList();

            IField sourceField = null;
            IField desField = null;
            for (int i = 0; i < sourceFields.Count; i++)
            {
                string tmpFieldName = sourceFields[i].ToString();
                if (desFields.Contains(tmpFieldName.ToUpper()))
                {
                    // 整型字段可以转换为双精度字段
                    sourceField = GetFieldByFieldName(tmpFieldName, ref srcClass);
                    desField = GetFieldByFieldName(tmpFieldName, ref desClass);
                    if (sourceField.Type == desField.Type)
                    {
                        resultFields.Add(tmpFieldName);
                    }
                    else
                    {
                        if ((sourceField.Type == esriFieldType.esriFieldTypeInteger && desField.Type == esriFieldType.esriFieldTypeDouble))
                        {
                            resultFields.Add(tmpFieldName);
                        }
                    }
                }
            }
            return resultFields;
        }

        /// <summary>
        /// The name is looked up by index, and then the field at that index is read. Callers pass
        /// names already found in both classes.
        /// </summary>
        public static IField GetFieldByFieldName(string name, ref IFeatureClass fc)
        {
            int fieldIndex = fc.FindField(name);
            IFields lpFields = fc.Fields;
            IField field = lpFields.get_Field(fieldIndex);
            return field;
        }

        /// <summary>
        /// The ITable overload performs the same two-step lookup as the feature class overload.
        /// </summary>
        public static IField GetFieldByFieldName(string name, ref ITable fc)
        {
            int fieldIndex = fc.FindField(name);
            IFields lpFields = fc.Fields;
            IField field = lpFields.get_Field(fieldIndex);
            return field;
        }
        /// <summary>
        /// 获取到自定义的字段
        /// </summary>
        /// <param name="fcSource"></param>
        /// <returns></returns>
        private ArrayList GetCustomizeFields(ref IFeatureClass fcSource)
        {
            // Fields whose uppercase name is in the default set are left out, and the rest are
            // returned as uppercase names. Null is returned for feature types GetDefaultFields
            // does not cover, which makes GetCommonCustomFields return null as well.
            ArrayList resultFields = new ArrayList();

            ArrayList defaultFields = GetDefaultFields(fcSource.FeatureType);
            if (defaultFields == null)
            {
                return null;
            }
            IFields sourceFields = fcSource.Fields;
            IField sourceField = null;
            for (int i = 0; i < sourceFields.FieldCount; i++)
            {
                sourceField = sourceFields.get_Field(i);
                if (!defaultFields.Contains(sourceField.Name.ToUpper()))
                {
                    resultFields.Add(sourceField.Name.ToUpper());
                }
            }

            return resultFields;
        }

        /// <summary>
        /// 获取到自定义的字段
        /// </summary>
        /// <param name="fcSource"></param>
        /// <returns></returns>
        private ArrayList GetCustomizeFields(ref ITable fcSource)
        {
            // Every field of the table is returned in uppercase, with no exclusions.
            ArrayList resultFields = new ArrayList();
            IFields sourceFields = fcSource.Fields;
            IField sourceField = null;
            for (int i = 0; i < sourceFields.FieldCount; i++)
            {
                sourceField = sourceFields.get_Field(i);
                resultFields.Add(sourceField.Name.ToUpper());
            }

            return resultFields;
        }
        /// <summary>
        /// 获取默认的字段集合
        /// </summary>
        /// <param name="featureType"></param>
        /// <returns></returns>
        private ArrayList GetDefaultFields(esriFeatureType featureType)
        {
            // The excluded set is built from the required fields of a new standard class
            // description for simple or annotation classes. Any other feature type returns null.
            ArrayList resultFields = new ArrayList();

            int i = 0;
            IFields lpFields = null;
            IField lpField = null;
            IObjectClassDescription lpObjectClassDescription = null;

            switch (featureType)
            {
                case esriFeatureType.esriFTSimple:
                    {
                        lpObjectClassDescription = new FeatureClassDescriptionClass();
                        break;
                    }

                case esriFeatureType.esriFTAnnotation:
                    {
                        lpObjectClassDescription = new AnnotationFeatureClassDescriptionClass();
                        break;
                    }
            }
            if (lpObjectClassDescription == null)
            {
                return null;
            }

            lpFields = lpObjectClassDescription.RequiredFields;
            for (i = 0; i < lpFields.FieldCount; i++)
            {
                lpField = lpFields.get_Field(i);
                resultFields.Add(lpField.Name.ToUpper());
            }

            // These extra names mark identifier and length/area fields, including both naming
            // forms of the shape measures. They are never treated as custom fields to copy.
            resultFields.Add("FID");
            resultFields.Add("LENGTH");
            resultFields.Add("AREA");
            resultFields.Add("SHAPE_LENGTH");
            resultFields.Add("SHAPE_AREA");
            resultFields.Add("SHAPE.LEN");
            resultFields.Add("SHAPE.AREA");
            return resultFields;
        }


        /// <summary>
        /// 是否需要投影转换
        /// </summary>
        /// <param name="pOutSpatialReference"></param>
        /// <param name="pInSpatialReference"></param>
        /// <returns></returns>
        private bool IsNeedProject(ISpatialReference pOutSpatialReference, ISpatialReference pInSpatialReference)
        {
            // A missing reference on either side means no projection.
            if (pOutSpatialReference == null || pInSpatialReference == null)
            {
                return false;
            }
            IClone pOutputClone = pOutSpatialReference as IClone;
            IClone pInputClone = pInSpatialReference as IClone;
            // IClone.IsEqual compares the two references. Equal references need no projection, and
            // any difference makes the caller project each geometry.
            if (pOutputClone.IsEqual(pInputClone))
            {
                return false;
            }
            return true;

        }
        #endregion
    }
}
