/*
 * Computes area statistics for parcels marked as moved out (划出) and writes them as one row to a
 * results table. ExecAreaCount copies filtered subsets of two feature classes from the current
 * task's topology workspace into temp.mdb beside the executable and clips one with the other
 * through GPHelper. It then sums areas with SQL over temp.mdb, adds a sum read straight from the
 * topology workspace, converts square metres to hectares and passes the figures to SaveResult.
 * CheckTableExistAndCreate runs before SaveResult so that GDAreaCount in the task's error
 * geodatabase has every column the insert names. CheckIsCount reports whether that table holds a
 * row.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS.DB.Public.Interface;
using Valralia.ADF.MIS.DB.Access;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.DB;
using Valralia.ADF.MIS.Utility;
using System.Windows.Forms;

namespace Valralia.ADF.GIS.CheckerCore.Utility
{
    /// <summary>
    /// 统计草场分析结果
    /// </summary>
    public class AreaCount
    {
        /// <summary>
        /// 草场项目的划入划出占耕分析统计
        /// </summary>
        public static void ExecAreaCount()
        {
            try
            {
                IWorkspace pDataWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace;
                IFeatureWorkspace pFeatureWorkspace = pDataWorkspace as IFeatureWorkspace;


                // temp.mdb is used twice. GPHelper writes the filtered copies and the clip result
                // into it, and the AccessDBHelper further down runs the SQL sums against the same
                // file.
                string tempMDBPath = Application.StartupPath + @"\temp.mdb";
                IWorkspace workspaceGet = WorkspaceUtil.OpenPGDB(tempMDBPath);

                IFeatureClass ipJBNT = pFeatureWorkspace.OpenFeatureClass("JBNTHRHC");
                IFeatureClass ipDLTB = pFeatureWorkspace.OpenFeatureClass("DLTBGJ");

                string strSelect = "\"HRHCLXDM\"='2'";//选择输入线类型为划出并全部的要素
                //去除噪声地类
                string strSelectDLTB = "\"DLBM\" in('011','012','013','201','202','203','204','205','101','102','105','106','107','113','118')";


                // These three names are repeated literally in the SQL below. Renaming one here
                // without changing the SQL makes those queries fail, and ExecSqlCount turns each
                // failure into a zero area.
                string strHRHCTableName = "JBNTHRHCTemp";
                string strDLTBTableName = "DLTBTemp";
                string strClipDLTBName = "HRHCClipDLTB";

                // Both filtered copies have to exist before GPClip, which receives the land-parcel
                // copy and the moved-out copy and writes HRHCClipDLTB for the SQL below to read.
                IFeatureClass ipHRHC = GPHelper.GPFeatureClassToFeatureClass(ipJBNT, strSelect, workspaceGet, strHRHCTableName);
                IFeatureClass ipDLTBQC = GPHelper.GPFeatureClassToFeatureClass(ipDLTB, strSelectDLTB, workspaceGet, strDLTBTableName);
                IFeatureClass ipClip = GPHelper.GPClip(ipDLTBQC, ipHRHC, workspaceGet, strClipDLTBName,0.001);



                // All sums stay in square metres as decimal until the rounding block converts
                // them.
                decimal db_HRHCArea = 0;
                decimal db_placeArea = 0;
                decimal db_tTake3Area = 0;
                decimal db_tTake4Area = 0;
                decimal db_tTake5Area = 0;
                decimal db_ifFarmArea = 0;
                decimal db_unFarmArea = 0;

                decimal db_eraseper = 0;

                string strSQL = "";
              
                //初始化SQLDBHELPER
                IDBHelper pDBHelper = new AccessDBHelper();
                pDBHelper.DBPath = tempMDBPath;
                pDBHelper.connect();

                //检查表是否被形成

                CheckTableExistAndCreate();

                #region 构建SQL并得到结果
                //计算划出图斑面积
                strSQL = "select sum(Shape_area) from JBNTHRHCTemp  where hrhclxdm='2'";

                // The Shape_area sum over JBNTHRHCTemp is the moved-out total in square metres. It
                // is also the denominator of the percentage below.
                db_HRHCArea = ExecSqlCount(pDBHelper, strSQL);

                //计算裁剪后占用图斑面积
                string strSqlPublic = "Select sum(a.TBDLMJ*(a.shape_area/b.shape_area)) from HRHCClipDLTB as a left join DLTBTemp as b on a.bsm=b.bsm";
                // Each clipped piece adds its parent parcel's TBDLMJ scaled by the share of the
                // parcel left after the clip, found by joining on bsm. For example, a parcel with
                // Shape_area 2000 and TBDLMJ 1800 whose clipped piece has Shape_area 500 adds 1800
                // × 500 / 2000 = 450. A piece with no matching bsm in DLTBTemp gives a null
                // product, which SUM skips.
                strSQL = strSqlPublic + @" where a.dlbm in('011','012','013')";
                db_placeArea = ExecSqlCount(pDBHelper, strSQL);

                // The three slope groups split this area by the text value of GDPDJ: '0' to '3',
                // '4', and '5'. Pieces with any other GDPDJ value fall into none of them, so the
                // groups need not add up to db_placeArea.
                strSQL = strSqlPublic + @" where a.dlbm in('011','012','013') and (a.GDPDJ='0' or a.GDPDJ='1' or a.GDPDJ='2' or a.GDPDJ='3')";
                db_tTake3Area = ExecSqlCount(pDBHelper, strSQL);
                strSQL = strSqlPublic + @" where a.dlbm in('011','012','013') and a.GDPDJ='4'";
                db_tTake4Area = ExecSqlCount(pDBHelper, strSQL);
                strSQL = strSqlPublic + @" where a.dlbm in('011','012','013') and a.GDPDJ='5'";
                db_tTake5Area = ExecSqlCount(pDBHelper, strSQL);

                //农转其
                strSQL = strSqlPublic + @" where a.dlbm in('201','202','203','204','205','101','102','105','106','107','113','118')";
                // This code list and the one used for db_placeArea don't overlap, and together
                // they equal the codes kept by strSelectDLTB.
                db_unFarmArea = ExecSqlCount(pDBHelper, strSQL);

                //计算国土规划变更图斑面积
                db_ifFarmArea = GetGHJBNTMJ(pDataWorkspace);


                //计算划出地块.占.耕.地.比例
                db_eraseper = db_HRHCArea == 0 ? 0 : db_placeArea / db_HRHCArea * 100;

                // The percentage above is taken in square metres, for example 2500 / 10000 × 100 =
                // 25. If the total moved out is zero, the percentage is 0.
                pDBHelper.DisConnect();

                #endregion

                #region 数字处理
                //平方米转为公顷
                db_HRHCArea = Math.Round((db_HRHCArea / 10000), 6);
                // Dividing by 10000 turns square metres into hectares, rounded to 6 places; 25000
                // m² becomes 2.5. The percentage needs no unit change and is only rounded to 2
                // places.
                db_placeArea = Math.Round(db_placeArea / 10000, 6);
                db_tTake3Area = Math.Round(db_tTake3Area / 10000, 6);
                db_tTake4Area = Math.Round(db_tTake4Area / 10000, 6);
                db_tTake5Area = Math.Round(db_tTake5Area / 10000, 6);
                db_unFarmArea = Math.Round(db_unFarmArea / 10000, 6);
                db_ifFarmArea = Math.Round(db_ifFarmArea / 10000, 6);
                db_eraseper = Math.Round(db_eraseper, 2);

                #endregion

                //保存结果
                SaveResult(db_HRHCArea, db_placeArea, db_tTake3Area, db_tTake4Area, db_tTake5Area, db_ifFarmArea, db_unFarmArea, db_eraseper);


                //删除缓存
                if (((IDataset)ipHRHC).CanDelete())
                {
                    ((IDataset)ipHRHC).Delete();
                }
                // The temporary classes are deleted after the results are saved, and only when
                // CanDelete allows it. An exception earlier in the method jumps to the catch
                // before reaching this point.
                if (((IDataset)ipDLTBQC).CanDelete())
                {
                    ((IDataset)ipDLTBQC).Delete();
                }
                if (((IDataset)ipClip).CanDelete())
                {
                    ((IDataset)ipClip).Delete();
                }


            }
            catch (Exception ex)
            {
                // This fixed message is logged for any failure, including a missing class, and
                // the exception itself is not written.
                LogHelper.Error.Append("外部数据地类图斑（DLTB）结构或取值不符合标准要求，划出占耕统计失败");
            }
        }
        /// <summary>
        /// 计算国土规划变更图斑面积
        /// </summary>
        /// <param name="pWorkspace"></param>
        /// <returns></returns>
        private static decimal GetGHJBNTMJ(IWorkspace pWorkspace)
        {
            // Sums Shape_area over the GHJBNTTZ features whose TZLXDM is '00' or '01' by handing a
            // non-recycling cursor to IDataStatistics. Unlike the other sums, this class is read
            // from the topology workspace, not from temp.mdb.
            try
            {
                decimal dbAreaSum = 0;
                string strFeatureClassName = "GHJBNTTZ";
                //国土规划变更图斑对应的图层字段名
                string strFeild = "Shape_area";
                //属性检索条件
                string strWhereClause = "\"TZLXDM\"='00' or \"TZLXDM\"='01'";
                IFeatureWorkspace pFWorkspace;
                IFeatureClass pFClass;
                IQueryFilter pQueryFilter;
                IFeatureCursor pFeatureCursor;
                IDataStatistics pDataStatistics;
                IStatisticsResults pStatisticsResults;
                pFWorkspace = pWorkspace as IFeatureWorkspace;
                pFClass = pFWorkspace.OpenFeatureClass(strFeatureClassName);
                pQueryFilter = new QueryFilterClass();
                pQueryFilter.WhereClause = strWhereClause;
                pFeatureCursor = pFClass.Search(pQueryFilter, false);
                pDataStatistics = new DataStatisticsClass();
                pDataStatistics.Field = strFeild;
                pDataStatistics.Cursor = pFeatureCursor as ICursor;
                pStatisticsResults = pDataStatistics.Statistics;
                // The Sum is converted through its string form, and text that doesn't parse leaves
                // 0. A missing class or field throws, is logged, and also gives 0.
                decimal.TryParse(pStatisticsResults.Sum.ToString(), out dbAreaSum);
                return dbAreaSum;                
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return 0;
            }
        }

        /// <summary>
        /// 返回sql执行结果面积数，单位：平方米
        /// </summary>
        /// <param name="dbHelper"></param>
        /// <param name="strSql"></param>
        /// <returns></returns>
        private static decimal ExecSqlCount(IDBHelper dbHelper, string strSql)
        {
            try
            {
               decimal dbCount = 0;
               // A value whose text doesn't parse as a decimal leaves dbCount at 0. A null from
               // QueryScalar makes ToString throw, and the catch also returns 0.
               decimal.TryParse(dbHelper.QueryScalar(strSql).ToString(), out dbCount);
               return dbCount;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return 0;
            }          
        }

        /// <summary>
        /// 检测是否统计
        /// </summary>
        /// <returns></returns>
        public static bool CheckIsCount()             
        {
              try
                {
                    // Reads GDAreaCount in the task's error geodatabase, not temp.mdb, and is true
                    // when the table holds at least one row. A missing table throws and is
                    // reported as false.
                    string tempMDBPath = ApplicationUtility.CurrentRuntime.CurrentTask.GetErrorPersonalGDB();

                    IDBHelper pDBHelper = new AccessDBHelper();
                    pDBHelper.DBPath = tempMDBPath;
                    pDBHelper.connect();

                    string strSQL = @"Select count(0) from GDAreaCount";

                    object countVaule = pDBHelper.QueryScalar(strSQL);
                

                    pDBHelper.DisConnect();

                    int intCount = 0;
                    int.TryParse(countVaule.ToString(), out intCount);


                    if (intCount > 0)
                    {
                        return true;
                    }                 

                    return false;
                }
              catch (Exception ex)
              {
                  LogHelper.Error.Append(ex);
                  return false;
              }
        }

        /// <summary>
        /// 保存统计结果到GDAreaCount表
        /// </summary>
        /// <param name="value_hcmj">划出图斑面积</param>
        /// <param name="value_gdmj">划出图斑占用耕地面积</param>
        /// <param name="value_pdjb3">坡度级别0-3的耕地面积</param>
        /// <param name="value_pdjb4">坡度级别4的耕地面积</param>
        /// <param name="value_pdjb5">坡度级别5的耕地面积</param>
        /// <param name="value_ghjbntmj">国土规划变更图斑面积</param>
        /// <param name="value_hcjsydmj">划出图斑占用其他地类面积</param>
        /// <param name="value_hcgdzb">划出地块占耕地比例</param>
        private static bool SaveResult(
            decimal value_hcmj,
            decimal value_gdmj,
            decimal value_pdjb3,
            decimal value_pdjb4,
            decimal value_pdjb5,
            decimal value_ghjbntmj,
            decimal value_hcjsydmj,
            decimal value_hcgdzb)
        {
            try
            {
                string tempMDBPath = ApplicationUtility.CurrentRuntime.CurrentTask.GetErrorPersonalGDB();

                IDBHelper pDBHelper = new AccessDBHelper();
                pDBHelper.DBPath = tempMDBPath;
                pDBHelper.connect();
                // All earlier rows are removed first, so after a successful insert the table holds
                // only the latest statistics. If the insert then fails, the table is left empty
                // and false is returned.
                string strSQL = "Delete from GDAreaCount";
                pDBHelper.DoSQL(strSQL);
                string strRegionCode = Convert.ToString(ApplicationUtility.CurrentRuntime.CurrentTask.Xzqdm);
                // Single quotes in the region code are doubled so it stays a single SQL string
                // literal.
                strRegionCode = (strRegionCode ?? "").Replace("'", "''");
                // The decimals are formatted into the SQL text as numbers in parameter order.
                // HCJSYDMJ therefore receives the non-farm clipped area and GHJBNTMJ the sum from
                // GHJBNTTZ.
                strSQL = string.Format( @"Insert into GDAreaCount(RegionCode,HCMJ,GDMJ,PDJB3GDMJ,PDJB4GDMJ,PDJB5GDMJ,GHJBNTMJ,HCJSYDMJ,HCGDZB)values('{0}',{1},{2},{3},{4},{5},{6},{7},{8})",
                strRegionCode,
                value_hcmj,
                value_gdmj,
                value_pdjb3,
                value_pdjb4,
                value_pdjb5,
                value_ghjbntmj,
                value_hcjsydmj,
                value_hcgdzb);
               
                pDBHelper.DoSQL(strSQL);

                pDBHelper.DisConnect();
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }

            
        }

        #region 检查表的存在

          /// <summary>
          /// Creates GDAreaCount in the current task's error geodatabase with every column
          /// SaveResult inserts into. An existing table is only extended, with each of PDJB3GDMJ,
          /// GHJBNTMJ, HCJSYDMJ and HCGDZB that is missing.
          /// </summary>
          public  static void CheckTableExistAndCreate()
          {
              try
                {
                    string tablename = "GDAreaCount";
                    string strSQL = "";
                    string tempMDBPath = ApplicationUtility.CurrentRuntime.CurrentTask.GetErrorPersonalGDB();

                    IDBHelper pDBHelper = new AccessDBHelper();
                    pDBHelper.DBPath = tempMDBPath;
                    pDBHelper.connect();

                    if (!pDBHelper.TableExists(tablename))
                    {
                        strSQL = string.Format(@"Create table {0}" +
                                 "(ID integer identity(1,1) primary key," +
                                  "RegionCode varchar(50)," +
                                  "HCMJ float," +
                                  "GDMJ float," +
                                  "PDJB3GDMJ float," +
                                  "PDJB4GDMJ float," +
                                  "PDJB5GDMJ float," +
                                  "GHJBNTMJ float," +
                                  "HCJSYDMJ float," +
                                  "HCGDZB float)", tablename);

                        pDBHelper.DoSQL(strSQL);
                    }
                    else
                    {
                        // Column names are read once before any ALTER, and each check goes through
                        // the case-insensitive ColumnExist.
                        List<DBColumnInfo> columns = pDBHelper.GetColumns(tablename);
                        if (!ColumnExist(columns, "PDJB3GDMJ"))
                        {
                            strSQL = string.Format(@"alter table {0} add COLUMN PDJB3GDMJ float", tablename);
                            pDBHelper.DoSQL(strSQL);
                        }
                        if (!ColumnExist(columns, "GHJBNTMJ"))
                        {
                            strSQL = string.Format(@"alter table {0} add COLUMN GHJBNTMJ float", tablename);
                            pDBHelper.DoSQL(strSQL);
                        }
                        if (!ColumnExist(columns, "HCJSYDMJ"))
                        {
                            strSQL = string.Format(@"alter table {0} add COLUMN HCJSYDMJ float", tablename);
                            pDBHelper.DoSQL(strSQL);
                        }
                        if (!ColumnExist(columns, "HCGDZB"))
                        {
                            strSQL = string.Format(@"alter table {0} add COLUMN HCGDZB float", tablename);
                            pDBHelper.DoSQL(strSQL);
                        }
                    }
                    pDBHelper.DisConnect();
                }
              catch (Exception ex)
              {
                  LogHelper.Error.Append(ex);
              }
          }

        /// <summary>
        /// 检查表的存在
        /// </summary>
          public static void CheckTableExistAndCreate(CheckTask checkTask)
          {
              // Same steps as the parameterless overload, but the geodatabase path comes from the
              // given checkTask, so the table can be prepared for a task other than CurrentTask.
              try
              {
                  string tablename = "GDAreaCount";
                  string strSQL = "";
                  string tempMDBPath = checkTask.GetErrorPersonalGDB();

                  IDBHelper pDBHelper = new AccessDBHelper();
                  pDBHelper.DBPath = tempMDBPath;
                  pDBHelper.connect();

                  if (!pDBHelper.TableExists(tablename))
                  {
                      strSQL = string.Format(@"Create table {0}" +
                               "(ID integer identity(1,1) primary key," +
                                "RegionCode varchar(50)," +
                                "HCMJ float," +
                                "GDMJ float," +
                                "PDJB3GDMJ float," +
                                "PDJB4GDMJ float," +
                                "PDJB5GDMJ float," +
                                "GHJBNTMJ float," +
                                "HCJSYDMJ float," +
                                "HCGDZB float)", tablename);

                      pDBHelper.DoSQL(strSQL);
                  }
                  else
                  {
                      List<DBColumnInfo> columns = pDBHelper.GetColumns(tablename);
                      if (!ColumnExist(columns, "PDJB3GDMJ"))
                      {
                          strSQL = string.Format(@"alter table {0} add COLUMN PDJB3GDMJ float", tablename);
                          pDBHelper.DoSQL(strSQL);
                      }
                      if (!ColumnExist(columns, "GHJBNTMJ"))
                      {
                          strSQL = string.Format(@"alter table {0} add COLUMN GHJBNTMJ float", tablename);
                          pDBHelper.DoSQL(strSQL);
                      }
                      if (!ColumnExist(columns, "HCJSYDMJ"))
                      {
                          strSQL = string.Format(@"alter table {0} add COLUMN HCJSYDMJ float", tablename);
                          pDBHelper.DoSQL(strSQL);
                      }
                      if (!ColumnExist(columns, "HCGDZB"))
                      {
                          strSQL = string.Format(@"alter table {0} add COLUMN HCGDZB float", tablename);
                          pDBHelper.DoSQL(strSQL);
                      }
                  }
                  pDBHelper.DisConnect();
              }
              catch (Exception ex)
              {
                  LogHelper.Error.Append(ex);
              }
          }

        /// <summary>
         /// 检查列是否存在
         /// </summary>
         /// <param name="columns">字段列表</param>
         /// <param name="columnName">字段名</param>
         /// <returns></returns>
         public static bool ColumnExist(List<DBColumnInfo> columns, string columnName)
         {
             try
             {
                 // A null list counts as not found, which makes CheckTableExistAndCreate issue the
                 // ALTER for that column.
                 if (columns == null) return false;
                 foreach (DBColumnInfo columnInfo in columns)
                 {
                     // Both names are upper-cased, so 'hcgdzb' matches 'HCGDZB'. A column with a
                     // null Name throws, which is logged and reported as not found.
                     if (columnInfo.Name.ToUpper() == columnName.ToUpper())
                     {
                         return true;
                     }
                 }
                 return false;
             }
             catch (Exception ex)
             {
                 LogHelper.Error.Append(ex);
                 return false;
             }           
        }

        #endregion

    }
}
