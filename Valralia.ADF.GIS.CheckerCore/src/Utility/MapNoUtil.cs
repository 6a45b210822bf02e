/*
 * Validates, decodes and builds map sheet numbers. A row letter A–V and a two-digit column name a
 * 6°-by-4° cell. A four-character number adds a quadrant letter. A ten-character number adds a
 * scale letter B–H and two three-digit groups that subdivide that cell. ValidMapNO branches on
 * length and passes each form to one of three private checkers, and the corner methods repeat that
 * decoding to produce degrees. The geometry builders wrap those corners in ArcObjects polygons,
 * GetNewMapNumByXY goes from a point back to a number using step sizes from GetInterval, and
 * MapIDTrans rewrites numbers to and from a hyphenated form. Every member is static and no state
 * is shared between calls.
 */
using System;
using Valralia.ADF.GIS.Utility;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerCore.Utility
{
    public class MapNoUtil
    {
        // 验证图号是否合法
        public static bool ValidMapNO(string sMapNO, out enumMapScale iScale)
        {
            // iScale starts as enumNULL, so a length other than 3, 4 or 10 comes back as false
            // with no scale reported.
            iScale = enumMapScale.enumNULL;
            bool ret = false;
            // Trimming and upper-casing before the length test makes " j50 " behave as "J50"; a
            // null argument throws here because Trim is called on it.
            sMapNO = sMapNO.Trim().ToUpper();
            if (sMapNO.Length == 3)
            {
                //有效：1-22的任一A-V
                ret = Valid100WMapNO(sMapNO);
                // The scale is chosen from the length alone and is reported even when the check
                // fails, e.g. "Z50" gives row 26, returns false, yet still reports the 1:1,000,000
                // scale.
                iScale = enumMapScale.enumMS_1000000;
            }
            else if (sMapNO.Length == 4)
            {
                //有效： 100万和A的连写
                ret = Valid50WMapNO(sMapNO);
                // A valid four-character value is a 1:1,000,000 number followed by a quadrant
                // letter, for example "J50C".
                iScale = enumMapScale.enumMS_500000;
            }
            else if (sMapNO.Length == 10)
            {
                // Index 3 holds the scale letter of a ten-character number such as "J50D002003".
                // Letters C to H set the scale; any other letter, B included, leaves enumNULL,
                // which the overload below matches to no case and so rejects.
                string localEndWithString = sMapNO.Substring(3, 1);
                switch (localEndWithString)
                {
                    case "C":
                        iScale = enumMapScale.enumMS_250000;
                        break;
                    case "D":
                        iScale = enumMapScale.enumMS_100000;
                        break;
                    case "E":
                        iScale = enumMapScale.enumMS_50000;
                        break;
                    case "F":
                        iScale = enumMapScale.enumMS_25000;
                        break;
                    case "G":
                        iScale = enumMapScale.enumMS_10000;
                        break;
                    case "H":
                        iScale = enumMapScale.enumMS_5000;
                        break;
                }
                // The scale-aware overload trims and upper-cases again, then checks the two
                // three-digit groups against the grid size for the scale just picked.
                ret = ValidMapNO(sMapNO, iScale);
            }
            return ret;
        }

        // 验证图号是否合法 sMapNO  图号   iScale  比例尺的枚举值

        public static bool ValidMapNO(string sMapNO, enumMapScale iScale)
        {
            // Normalising again lets callers pass raw input directly to this overload as well.
            sMapNO = sMapNO.Trim().ToUpper();
            // Strings shorter than three characters are rejected before any later Substring call
            // could go out of range.
            if (sMapNO.Length < 3)
            {
                return false;
            }
            bool valid = false;
            int iRowCols = 0;

            //按照不同的比例尺验证不同的图号是否合法
            switch (iScale)
            {
                // Each case accepts only the length that belongs to its scale, so a correct
                // ten-character number passed with enumMS_1000000 returns false; scales with no
                // case here, such as enumNULL, return false.
                case enumMapScale.enumMS_1000000:
                    if (sMapNO.Length == 3)
                    {
                        valid = Valid100WMapNO(sMapNO);
                    }
                    break;
                case enumMapScale.enumMS_500000:
                    if (sMapNO.Length == 4)
                    {
                        valid = Valid50WMapNO(sMapNO);
                    }
                    break;
                case enumMapScale.enumMS_250000:
                    if (sMapNO.Length == 10)
                    {
                        // iRowCols is how many sheets of this scale split one 1:1,000,000 cell
                        // along each axis (4, 12, 24, 48, 96 or 192), so the valid three-digit
                        // values run from 001 up to that count.
                        iRowCols = 4;
                        valid = ValidOtherMapNO(sMapNO, iRowCols);
                    }
                    break;
                case enumMapScale.enumMS_100000:
                    if (sMapNO.Length == 10)
                    {
                        // With 12 divisions, "J50D012012" passes while "J50D013001" and
                        // "J50D000005" fail.
                        iRowCols = 12;
                        valid = ValidOtherMapNO(sMapNO, iRowCols);
                    }
                    break;
                case enumMapScale.enumMS_50000:
                    if (sMapNO.Length == 10)
                    {
                        iRowCols = 24;
                        valid = ValidOtherMapNO(sMapNO, iRowCols);
                    }
                    break;
                case enumMapScale.enumMS_25000:
                    if (sMapNO.Length == 10)
                    {
                        iRowCols = 48;
                        valid = ValidOtherMapNO(sMapNO, iRowCols);
                    }
                    break;
                case enumMapScale.enumMS_10000:
                    if (sMapNO.Length == 10)
                    {
                        iRowCols = 96;
                        valid = ValidOtherMapNO(sMapNO, iRowCols);
                    }
                    break;
                case enumMapScale.enumMS_5000:
                    if (sMapNO.Length == 10)
                    {
                        iRowCols = 192;
                        valid = ValidOtherMapNO(sMapNO, iRowCols);
                    }
                    break;
            }
            return valid;
        }

        #region 验证相关图号是否合法(Private Function)

        // 验证1：100万图名  sMapNO  图号
        private static bool Valid100WMapNO(string sMapNO)
        {
            int iCol = -9999;
            // Characters 1–2 must parse as an integer. TryParse turns non-digits into a false
            // result instead of an exception, and it overwrites the -9999 starting value.
            if (!int.TryParse(sMapNO.Substring(1, 2), out iCol))
            {
                return false;
            }
            if (iCol > 60)
            {
                return false;
            }
            char cRow = sMapNO.Substring(0, 1)[0];
            int iRow = Convert.ToInt32(cRow) - 64; //对字母进行Ascll码对应的数值比对
            // The row letter becomes its alphabet position: 'A' is code 65, giving 1, and 'V' is
            // 86, giving 22, so only A to V pass. For example "J50" gives row 10 and column 50 and
            // returns true.
            if (iRow < 1 || iRow > 22)
            {
                return false;
            }
            return true;
        }

        // 验证2：50万图名
        private static bool Valid50WMapNO(string sMapNO)
        {
            // The Substring calls in Valid100WMapNO read only indices 0–2, so the first three
            // characters are checked as a 1:1,000,000 number. The fourth character must then be a
            // quadrant letter A–D: "J50C" passes and "J50E" fails.
            if (Valid100WMapNO(sMapNO))
            {
                string endWithString = sMapNO.Substring(3, 1);
                if (endWithString == "A" || endWithString == "B" || endWithString == "C" || endWithString == "D")
                {
                    return true;
                }
            }
            return false;
        }

        // 验证3：其它图名
        private static bool ValidOtherMapNO(string sMapNO, int iRowCols)
        {
            int iRow = 0;
            int iCol = 0;
            // Only indices 4–9 are read, as two three-digit groups; the caller has already checked
            // that the length is ten. A non-numeric group returns false rather than throwing.
            if (!int.TryParse(sMapNO.Substring(4, 3), out iCol))
            {
                return false;
            }
            if (!int.TryParse(sMapNO.Substring(7, 3), out iRow))
            {
                return false;
            }
            // Both groups share the single bound iRowCols because each scale splits a cell equally
            // in both directions. With 24 (1:50,000), "024" passes while "025" and "000" fail.
            if (iCol < 1 || iCol > iRowCols)
            {
                return false;
            }
            if (iRow < 1 || iRow > iRowCols)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region 将图号转换成地理坐标

        // 将图号转换成地理坐标
        // 参数(入):sMapNO -- 指定的图号, 字母规范大写化 
        // 参数(出):dSWX, dSWY, dNEX, dNEY -- 图幅左下角、右上角点坐标,   iScale -- 比例尺比例尺
        // 返回值：是否成功
        // 功能描述:更据图名和比例尺推算出图幅左下角和右上角的经纬度
        public static bool GetLBFormMapNO(string sMapNO, out double dSWX, out double dSWY,
                                          out double dNEX, out double dNEY, out enumMapScale iScale)
        {
            // The full overload also returns the sheet's longitude and latitude extent; this
            // wrapper discards those two values.
            double dJingCha = 0;
            double dWeiCha = 0;
            return GetLBFormMapNO(sMapNO, out dSWX, out dSWY,
                 out dNEX, out dNEY, out iScale, out dJingCha, out dWeiCha);
        }

        //功能描述:更据图名和比例尺推算出图幅左下角和右上角的经纬度,增加经纬度差
        public static bool GetLBFormMapNO(string sMapNO, out double dSWX, out double dSWY,
                                          out double dNEX, out double dNEY, out enumMapScale iScale, out double dJingCha,  out double dWeiCha)
        {
            // Every out value is zeroed first, so each false return leaves zero corners and
            // enumNULL unless a scale letter was read before the failure.
            sMapNO = sMapNO.Trim().ToUpper();
            dSWX = 0;
            dSWY = 0;
            dNEX = 0;
            dNEY = 0;
            iScale = enumMapScale.enumNULL; //定义元素自定义枚举类型
            dJingCha = 0;
            dWeiCha = 0;
            if (sMapNO.Length < 3)
            {
                return false;
            }
            // xLen is the cell width and yLen the cell height, both in degrees. The height stays
            // 4, while the width is widened below for high row letters.
            int xLen = 6;
            int yLen = 4;
            double x = 0;
            double y = 0;
            // Unlike Valid100WMapNO, this uses Convert.ToInt32, so non-digits in positions 1–2
            // throw FormatException to the caller instead of returning false.
            int col = Convert.ToInt32(sMapNO.Substring(1, 2));
            if (col > 60)
            {
                return false;
            }

            char cRow = sMapNO.Substring(0, 1)[0];
            //A对应Ascll码是65，在此处相当于索引一样，
            //假如cRow="D"，cRow对应Ascll码=68，68-64=4
            int row = Convert.ToInt32(cRow) - 64; //比如“H” != “h”
            // Rows A to O keep 6° cells, P to S use 12° and T to V use 24°. Any other character
            // fails. For example, 'R' is 82 − 64 = 18, which sets xLen to 12.
            if (row >= 1 && row < 16)
            {
                xLen = 6;
            }
            else if (row >= 16 && row < 20)
            {
                xLen = 12;
            }
            else if (row >= 20 && row <= 22)
            {
                xLen = 24;
            }
            else
            {
                return false;
            }
            // iRowCols stays 0 for an unrecognised scale letter, and the range checks below then
            // reject every group value.
            int iRowCols = 0;
            switch (sMapNO.Length)
            {
                case 3:
                    iScale = enumMapScale.enumMS_1000000;
                    // Column 31 starts at 0° and each step adds 6°. So "J50" spans 114°–120°
                    // longitude and, with row 10, 36°–40° latitude; dJingCha and dWeiCha report 6
                    // and 4.
                    dSWX = (col - 31) * 6;
                    dNEX = dSWX + xLen;
                    dSWY = (row - 1) * 4;
                    dNEY = dSWY + yLen;
                    dJingCha = xLen;
                    dWeiCha = yLen;
                    return true;
                case 4:
                    iRowCols = 1;
                    iScale = enumMapScale.enumMS_500000;
                    x = 3;
                    y = 2;
                    // The corners and extents here are those of the parent 1:1,000,000 cell; the
                    // fourth letter only affects the reported scale.
                    dSWX = (col - 31) * 6;
                    dNEX = dSWX + xLen;
                    dSWY = (row - 1) * 4;
                    dNEY = dSWY + yLen;
                    dJingCha = xLen;
                    dWeiCha = yLen;
                    return true;
                case 10:
                    string mapNoChar = sMapNO.Substring(3, 1);
                    // Letter B (2×2) is accepted here, although ValidMapNO does not accept it.
                    // Each letter sets the grid size and the reported scale.
                    switch (mapNoChar)
                    {
                        case "B":
                            iRowCols = 2;
                            iScale = enumMapScale.enumMS_500000;
                            break;
                        case "C":
                            iRowCols = 4;
                            iScale = enumMapScale.enumMS_250000;
                            break;
                        case "D":
                            iRowCols = 12;
                            iScale = enumMapScale.enumMS_100000;
                            break;
                        case "E":
                            iRowCols = 24;
                            iScale = enumMapScale.enumMS_50000;
                            break;
                        case "F":
                            iRowCols = 48;
                            iScale = enumMapScale.enumMS_25000;
                            break;
                        case "G":
                            iRowCols = 96;
                            iScale = enumMapScale.enumMS_10000;
                            break;
                        case "H":
                            iRowCols = 192;
                            iScale = enumMapScale.enumMS_5000;
                            break;
                    }
                    // iJ, the middle group, counts rows southward from the cell's north edge. iW,
                    // the last group, counts columns eastward from its west edge. Non-digits throw
                    // FormatException.
                    int iJ = Convert.ToInt32(sMapNO.Substring(4, 3));
                    int iW = Convert.ToInt32(sMapNO.Substring(7, 3));
                    if (iJ < 1 || iJ > iRowCols)
                    {
                        return false;
                    }
                    if (iW < 1 || iW > iRowCols)
                    {
                        return false;
                    }
                    // x and y are one sheet's width and height in arc seconds, xLen·3600/iRowCols
                    // and yLen·3600/iRowCols; for D in row J they are 1800″ and 1200″.
                    x = Convert.ToDouble((xLen * 3600.0) / iRowCols);
                    y = Convert.ToDouble((yLen * 3600.0) / iRowCols);
                    // Worked case "J50D002003": west = 114 + (3 − 1)·1800/3600 = 115 and east =
                    // 115.5. The reported extents are 0.5° and about 0.333°.
                    dSWX = Convert.ToDouble((col - 31) * 6 + Convert.ToDouble(((iW - 1) * x) / 3600));
                    dNEX = dSWX + Convert.ToDouble((x / 3600));
                    // row·4 is the north edge of the parent cell (row 10 gives 40°). Subtracting
                    // iJ sheet heights reaches sheet iJ's south edge, so "J50D002003" spans about
                    // 39.333° to 39.667°, and group 001 is the northernmost band.
                    dSWY = Convert.ToDouble(row) * 4 - Convert.ToDouble(iJ * y / 3600);
                    dNEY = dSWY + Convert.ToDouble((y / 3600));
                    dJingCha = Convert.ToDouble(x / 3600);
                    dWeiCha = Convert.ToDouble(y / 3600);
                    return true;
                default:
                    break;
            }
            return false;
        }

        // 将图号转换成地理坐标
        // 参数(入):mapNumber -- 指定的图号
        // 参数(出):pLongitude1, pLongitude2, pLatitude1, pLatitude2 -- 图幅西、东经度和南、北纬度,   pScale -- 比例尺分母
        // 返回值：是否成功
        public static bool GetLBFormMapNum(string mapNumber, ref double pLongitude1, ref double pLongitude2,
                                                  ref double pLatitude1, ref double pLatitude2, ref long pScale)
        {
            long longitudeLen;
            long latitudeLen;
            int initCol;

            // 横坐标解码
            int initRow = 0;
            // Fields are read from fixed positions of the string as given; leading spaces are not
            // removed before these Substring calls and would shift every field.
            string strRow = mapNumber.Substring(0, 1); //取A,B等
            string strCol = mapNumber.Substring(1, 2);
            // The row character is upper-cased. A letter A–V or a single digit 1–9 selects a row
            // number; anything else returns false and leaves the ref values untouched.
            switch (strRow.ToUpper())
            {
                case "A":
                case "1":
                    initRow = 1;
                    break;
                case "B":
                case "2":
                    initRow = 2;
                    break;
                case "C":
                case "3":
                    initRow = 3;
                    break;
                case "D":
                case "4":
                    initRow = 4;
                    break;
                case "E":
                case "5":
                    initRow = 5;
                    break;
                case "F":
                case "6":
                    initRow = 6;
                    break;
                case "G":
                case "7":
                    initRow = 7;
                    break;
                case "H":
                case "8":
                    initRow = 8;
                    break;
                case "I":
                case "9":
                    initRow = 9;
                    break;
                case "J":
                case "10":
                    initRow = 10;
                    break;
                case "K":
                case "11":
                    initRow = 11;
                    break;
                case "L":
                case "12":
                    initRow = 12;
                    break;
                case "M":
                case "13":
                    initRow = 13;
                    break;
                case "N":
                case "14":
                    initRow = 14;
                    break;
                case "O":
                case "15":
                    initRow = 15;
                    break;
                case "P":
                case "16":
                    initRow = 16;
                    break;
                case "Q":
                case "17":
                    initRow = 17;
                    break;
                case "R":
                case "18":
                    initRow = 18;
                    break;
                case "S":
                case "19":
                    initRow = 19;
                    break;
                case "T":
                case "20":
                    initRow = 20;
                    break;
                case "U":
                case "21":
                    initRow = 21;
                    break;
                case "V":
                case "22":
                    initRow = 22;
                    break;
                default:
                    return false;
            }
            // 纵坐标解码
            initCol = Convert.ToInt32(strCol);
            if (initCol > 60)
            {
                return false;
            }
            // The cell width follows the same row bands as GetLBFormMapNO: 6° up to row 15, 12°
            // for rows 16–19 and 24° for rows 20–22.
            switch (initRow)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                    longitudeLen = 6;
                    break;
                case 16:
                case 17:
                case 18:
                case 19:
                    longitudeLen = 12;
                    break;
                case 20:
                case 21:
                case 22:
                    longitudeLen = 24;
                    break;
                default:
                    return false;
            }
            latitudeLen = 4;

            // 下文将取得东西南北4个方向上的经纬度坐标值
            long div = 0;

            // The trimmed length picks the form. Three and four characters both give the whole
            // 1:1,000,000 cell with pScale 1000000, because the fourth character is not read in
            // that branch.
            switch (mapNumber.Trim().Length)
            {
                    // 图号是3位或4位时按1:100万图幅计算
                case 3:
                case 4:
                    div = 1;
                    pScale = 1000000;
                    // Same arithmetic as the three-character case of GetLBFormMapNO: "J50" gives
                    // 114°–120° and 36°–40°.
                    pLongitude1 = (initCol - 31) * 6;
                    pLongitude2 = pLongitude1 + longitudeLen;
                    pLatitude1 = (initRow - 1) * 4;
                    pLatitude2 = pLatitude1 + latitudeLen;
                    return true;
                    // 1:50万以下图号是10位
                case 10:
                    string mapNoChar = mapNumber.Substring(3, 1); //取mapNumber字符串下标为3位的值   C  J   003005
                    // The scale letter is upper-cased here and sets div and pScale, the scale
                    // denominator. An unknown letter leaves div at 0, so the range checks below
                    // return false.
                    switch (mapNoChar.ToUpper())
                    {
                        case "B":
                            div = 2;
                            pScale = 500000;
                            break;
                        case "C":
                            div = 4;
                            pScale = 250000;
                            break;
                        case "D":
                            div = 12;
                            pScale = 100000;
                            break;
                        case "E":
                            div = 24;
                            pScale = 50000;
                            break;
                        case "F":
                            div = 48;
                            pScale = 25000;
                            break;
                        case "G":
                            div = 96;
                            pScale = 10000;
                            break;
                        case "H":
                            div = 192;
                            pScale = 5000;
                            break;
                    }
                    // xScale, the middle group, is the row counted from the north edge, and
                    // yScale, the last group, is the column counted from the west edge.
                    // Convert.ToInt32 throws on non-digits.
                    long xScale = Convert.ToInt32(mapNumber.Substring(4, 3)); //取4、5、6位
                    long yScale = Convert.ToInt32(mapNumber.Substring(7, 3));
                    if (xScale < 1 || xScale > div)
                    {
                        return false;
                    }
                    if (yScale < 1 || yScale > div)
                    {
                        return false;
                    }
                    // The sheet width and height in seconds come from the same formula as in
                    // GetLBFormMapNO, so both methods give identical corners for one number.
                    double longitudeWidth = Convert.ToDouble(longitudeLen * 3600.0 / div); //该幅图左右两侧经度的差
                    double latitudeHeight = Convert.ToDouble(latitudeLen * 3600.0 / div);
                    // Worked case "J50E001010": width 900″ and height 600″. West = 114 + 9·0.25 =
                    // 116.25 and east = 116.5.
                    pLongitude1 = Convert.ToDouble((initCol - 31) * 6 + Convert.ToDouble(((yScale - 1) * longitudeWidth) / 3600));
                    pLongitude2 =
                        Convert.ToDouble(pLongitude1 + Convert.ToDouble((longitudeWidth / 3600)));
                    // (initRow − 1)·4 + 4 is the cell's north edge, so "J50E001010" gets south ≈
                    // 39.833 and north = 40, and row 001 touches the north edge.
                    pLatitude1 = Convert.ToDouble(((initRow - 1) * 4 + 4) - Convert.ToDouble(xScale * latitudeHeight / 3600));
                    pLatitude2 = Convert.ToDouble(pLatitude1 + Convert.ToDouble((latitudeHeight / 3600)));
                    return true;
                default:
                    break;
            }
            return false;
        }

        // 将5千、2K的图名转换成地理坐标
        // 参数(入):s2KMapNO -- 指定的图号
        // 参数(出):dSWX, dSWY, dNEX, dNEY --地理坐标
        public static bool GetLBFromMapNo2K(string s2KMapNO, out double dSWX, out double dSWY, out double dNEX, out double dNEY)
        {
            dSWX = 0;
            dSWY = 0;
            dNEX = 0;
            dNEY = 0;
            try
            {
                // Validating first means the prefix decodes and the suffix is 1–9 before any
                // coordinate is computed; an invalid number returns false with zero corners.
                if (ValidMapNo2K(s2KMapNO))
                {
                    // The text before the hyphen is the ten-character 1:5000 number, e.g.
                    // "H50H001001-5" gives "H50H001001" and sub-sheet 5.
                    string sMapNo5Building = s2KMapNO.Split('-')[0];
                    int num = 0;
                    try
                    {
                        num = Convert.ToInt32(s2KMapNO.Split('-')[1]);
                    }
                    catch (Exception ex)
                    {
                        Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                    }

                    //5千图幅的左下角
                    double dSWX5 = 0;
                    double dSWY5 = 0;
                    double dNEX5 = 0;
                    double dNEY5 = 0;
                    //5千图幅的比例尺
                    enumMapScale iScale5 = enumMapScale.enumMS_5000;
                    //根据5千的图名算出所属的比例尺和左下角坐标
                    GetLBFormMapNO(sMapNo5Building, out dSWX5, out dSWY5, out dNEX5, out dNEY5, out iScale5);
                    // The 1:5000 sheet is split 3×3. Numbers 1–3 run west to east across the top
                    // row, 4–6 across the middle row and 7–9 across the bottom row. The offsets
                    // are fixed seconds, steps of 37.5″ in longitude and 25″ in latitude. These
                    // are thirds of the 112.5″ by 75″ sheet that GetLBFormMapNO gives an H number
                    // when xLen is 6.
                    switch (num)
                    {
                        #region 2000的比例尺计算
                        //5千图和2K图一起描述  直接用5千图幅的坐标算出2K的坐标
                        case 1:
                            // Sub-sheet 1 is the north-west ninth. The west and north edges are
                            // kept, the east edge moves in by 75″ and the south edge rises by 50″.
                            dSWX = dSWX5;
                            dSWY = dSWY5 + 50.0 / 3600;
                            dNEX = dNEX5 - 75.0 / 3600;
                            dNEY = dNEY5;
                            break;
                        case 2:
                            // Sub-sheet 2 takes the middle third in longitude (37.5″ in from each
                            // side) and the top third in latitude (south edge raised by 25″ + 25″
                            // = 50″).
                            dSWX = dSWX5 + 37.5 / 3600;
                            dSWY = dSWY5 + 25.0 / 3600 + 25.0 / 3600;
                            dNEX = dNEX5 - 37.5 / 3600;
                            dNEY = dNEY5;
                            break;
                        case 3:
                            dSWX = dSWX5 + 75.0 / 3600;
                            dSWY = dSWY5 + 50.0 / 3600;
                            dNEX = dNEX5;
                            dNEY = dNEY5;
                            break;
                        case 4:
                            dSWX = dSWX5;
                            dSWY = dSWY5 + 25.0 / 3600;
                            dNEX = dNEX5 - 75.0 / 3600;
                            dNEY = dNEY5 - 25.0 / 3600;
                            break;
                        case 5:
                            // Sub-sheet 5 is the centre ninth: every edge moves inward by one
                            // third of the sheet.
                            dSWX = dSWX5 + 37.5 / 3600;
                            dSWY = dSWY5 + 25.0 / 3600;
                            dNEX = dNEX5 - 37.5 / 3600;
                            dNEY = dNEY5 - 25.0 / 3600;
                            break;
                        case 6:
                            dSWX = dSWX5 + 75.0 / 3600;
                            dSWY = dSWY5 + 25.0 / 3600;
                            dNEX = dNEX5;
                            dNEY = dNEY5 - 25.0 / 3600;
                            break;
                        case 7:
                            // Sub-sheet 7 is the south-west ninth. The west and south edges are
                            // kept, the east edge moves in by 75″ and the north edge drops by 50″.
                            dSWX = dSWX5;
                            dSWY = dSWY5;
                            dNEX = dNEX5 - 75.0 / 3600;
                            dNEY = dNEY5 - 50.0 / 3600;
                            break;
                        case 8:
                            dSWX = dSWX5 + 37.5 / 3600;
                            dSWY = dSWY5;
                            dNEX = dNEX5 - 37.5 / 3600;
                            dNEY = dNEY5 - 50.0 / 3600;
                            break;
                        case 9:
                            dSWX = dSWX5 + 75.0 / 3600;
                            dSWY = dSWY5;
                            dNEX = dNEX5;
                            dNEY = dNEY5 - 50.0 / 3600;
                            break;
                        #endregion
                        // Because ValidMapNo2K limits the suffix to 1–9, every accepted number
                        // matches one of the cases above.
                        default:
                            break;
                    }
                }
                else
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception from decoding is logged and turned into false; the out values may
                // already have been zeroed at that point.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }
        }

        // 验证2K图名是否正确 sMapNo -- 图号
        public static bool ValidMapNo2K(string sMapNo)
        {
            // 图名规则：由“5千图号-序号”组成,序号为1-9
            try
            {
                // Twelve characters fits a ten-character 1:5000 number, a hyphen and one digit,
                // for example "H50H001001-5".
                if (sMapNo.Length != 12)
                {
                    return false;
                }
                if (!sMapNo.Contains("-"))
                {
                    return false;
                }
                // ValidMapNOScale requires 'H' at index 3 and then checks both three-digit groups
                // against 192.
                string sMapLegend = sMapNo.Split('-')[0];
                if (!ValidMapNOScale(sMapLegend, enumMapScale.enumMS_5000))
                {
                    return false;
                }
                try
                {
                    // A non-numeric suffix throws, is logged here and gives false. A numeric
                    // suffix outside 1–9, such as "0", also gives false.
                    int iQuarter = Convert.ToInt32(sMapNo.Split('-')[1]);
                    if (iQuarter >= 1 && iQuarter <= 9)
                    {
                        return true;
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Failures outside the suffix parse, such as a null argument, are also logged and
                // reported as false.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }
            return true;
        }

        // 根据图号和比例尺验证其合法性
        // 参数(入):sMapNO -- 图号
        // 参数(入):iScale -- 比例尺
        public static bool ValidMapNOScale(string sMapNO, enumMapScale iScale)
        {
            bool valid = false;
            // Substring(3, 1) needs at least four characters; shorter input throws here, and
            // ValidMapNo2K's catch turns that into false.
            string mapNoChar = sMapNO.Substring(3, 1);
            // The scales from 1:250,000 down to 1:5000 first require their own letter, C to H, at
            // index 3. 1:1,000,000, 1:500,000 and any other value skip this letter test and go
            // straight to ValidMapNO.
            switch (iScale)
            {
                case enumMapScale.enumMS_5000:
                    if (mapNoChar.ToUpper() != "H")
                    {
                        return false;
                    }
                    break;
                case enumMapScale.enumMS_10000:
                    if (mapNoChar.ToUpper() != "G")
                    {
                        return false;
                    }
                    break;
                case enumMapScale.enumMS_25000:
                    if (mapNoChar.ToUpper() != "F")
                    {
                        return false;
                    }
                    break;
                case enumMapScale.enumMS_50000:
                    if (mapNoChar.ToUpper() != "E")
                    {
                        return false;
                    }
                    break;
                case enumMapScale.enumMS_100000:
                    if (mapNoChar.ToUpper() != "D")
                    {
                        return false;
                    }
                    break;
                case enumMapScale.enumMS_250000:
                    if (mapNoChar.ToUpper() != "C")
                    {
                        return false;
                    }
                    break;
            }
            // The length and group ranges are then checked by ValidMapNO, which also rejects
            // scales it has no case for.
            if (ValidMapNO(sMapNO, iScale))
            {
                valid = true;
            }
            return valid;
        }
        #endregion
        # region 根据图号获得带号（1：5万以下的图名）

        // 根据图号获得带号（1：5万以下的图名）
        // 参数(入):sMapNO -- 图号
        // 参数(出):iZoneWidth -- 分带宽度（如：3、6度带）
        // 参数(出):iZoneNO -- 带号
        // 成功返回true, 否则false
        public static bool GetZoneNO(string sMapNO, out int iZoneWidth, out int iZoneNO)
        {
            double dCentroidLongitude = 0;
            // The central meridian is computed by the full overload and discarded here.
            return GetZoneNO(sMapNO, out iZoneWidth, out iZoneNO, out dCentroidLongitude);
        }
        /// <summary>
        /// 根据图号计算分带宽度、带号及该分带的中央子午线经度
        /// </summary>
        /// <param name="sMapNO"></param>
        /// <param name="iZoneWidth"></param>
        /// <param name="iZoneNO"></param>
        /// <param name="dCentroidLongitude"></param>
        /// <returns></returns>
        public static bool GetZoneNO(string sMapNO, out int iZoneWidth, out int iZoneNO, out double dCentroidLongitude)
        {
            bool success = false;  //定义返回值
            // 9999 in iZoneNO and dCentroidLongitude, together with width 0, marks a failed
            // lookup.
            iZoneNO = 9999;
            iZoneWidth = 0;

            dCentroidLongitude = 9999; //中央子午线的经度值    
            // At least four characters are needed because index 3, the scale letter, is read
            // below; a null argument throws before the try.
            if (sMapNO.Length < 4)
            {
                return false;
            }

            try
            {
                sMapNO = sMapNO.Trim();
                string strCol = sMapNO.Substring(1, 2);
                // int.Parse throws on non-digit columns; the empty catch below turns that into a
                // false result.
                int iCol = int.Parse(strCol);

                string mapNoType = sMapNO.Substring(3, 1).ToUpper();
                double mapGeoLength = 0;  //图幅经度差
                switch (mapNoType)
                {
                    case "A":
                        mapGeoLength = 21600; //图幅经度差
                        break;
                    case "B":
                        mapGeoLength = 10800; //图幅经度差
                        break;
                    case "C":
                        mapGeoLength = 5400; //图幅经度差
                        break;
                    case "D":
                        mapGeoLength = 1800; //图幅经度差
                        break;
                    case "E":
                        mapGeoLength = 900; //图幅经度差
                        break;
                    case "F":
                        mapGeoLength = 450; //图幅经度差
                        break;
                    case "G":
                        mapGeoLength = 225; //图幅经度差
                        break;
                    case "H":
                        mapGeoLength = 112.5; //图幅经度差
                        break;
                    case "I":
                        mapGeoLength = 112.5 * 2; //图幅经度差
                        break;
                }

                //1.取得图幅的列号
                int iMapNoColCount = 0;
                // A four-character number has no column group, so a fixed column count of 2 is
                // used. Otherwise the last three digits are the column.
                if (sMapNO.Length == 4)
                {
                    iMapNoColCount = 2;
                }
                else
                {
                    iMapNoColCount = Int32.Parse(sMapNO.Substring(7, 3));
                }

                //2.计算该图幅西边界的经度（1度 = 3600秒）
                double startMapCenterLong = 0;
                // This is the sheet's west-edge longitude in degrees. For "J50D001001": (19·21600
                // + 0·1800)/3600 = 114.
                startMapCenterLong = ((iCol - 31) * 21600 + (iMapNoColCount - 1) * mapGeoLength) / 3600;
                if (mapNoType == "G" || mapNoType == "H" || mapNoType == "I")
                { //3度带
                    iZoneWidth = 3;
                    // The cast applies before the division, so the sum is truncated and then
                    // divided as integers. For "J50G001005" the west edge is 114.25, giving
                    // (int)115.75 = 115, 115/3 = 38, and a central meridian of 114.
                    iZoneNO = (int)(startMapCenterLong + 1.5) / 3;
                    dCentroidLongitude = iZoneNO * 3;
                }
                else
                {
                    iZoneWidth = 6;
                    // For a 6° zone, 114 gives (int)120/6 = 20 and a central meridian of 20·6 − 3
                    // = 117.
                    iZoneNO = (int)(startMapCenterLong + 6) / 6;
                    dCentroidLongitude = (iZoneNO * 6) - 3;
                }

                success = true;
            }
            catch (Exception)
            {
            }
            // A thrown parse or Substring error skips the assignment to success, so the method
            // returns false with the sentinel values.
            return success;
        }
        # endregion
        #region 2K的逆运算
        /// <summary>
        /// Builds the sheet rectangle in the geographic system for Datum and then projects it into
        /// spatialReference. If decoding fails, the returned polygon is empty, carries only the
        /// geographic reference and is not projected.
        /// </summary>
        public static IGeometry GetGeometryByMapNumber(string MapNumber, enumDatum Datum, ISpatialReference spatialReference)
        {
            double pLongitude1 = 0, pLongitude2 = 0, pLatitude1 = 0, pLatitude2 = 0;
            long pScale = 0;
            IPolygon polygon = new PolygonClass();
            ISpatialReference spatialRsysem = SpatialReferenceUtil.CreateGCSSpatialReference(Datum);
            polygon.SpatialReference = spatialRsysem;
            if (GetLBFormMapNum(MapNumber, ref pLongitude1, ref pLongitude2, ref pLatitude1, ref pLatitude2, ref pScale))
            {
                IPoint swCorner = new PointClass();
                IPoint nwCorner = new PointClass();
                IPoint neCorner = new PointClass();
                IPoint seCorner = new PointClass();
                // The corners are added as SW, NW, NE, SE and back to SW. This closes the ring
                // clockwise, the orientation ArcObjects uses for exterior rings.
                swCorner.PutCoords(pLongitude1, pLatitude1);
                nwCorner.PutCoords(pLongitude1, pLatitude2);
                neCorner.PutCoords(pLongitude2, pLatitude2);
                seCorner.PutCoords(pLongitude2, pLatitude1);
                IPointCollection tempPointCollection = new PolygonClass();
                // Passing Type.Missing as both the before and after arguments of AddPoint appends
                // each point at the end of the collection.
                object o = Type.Missing;
                object o1 = Type.Missing;
                tempPointCollection.AddPoint(swCorner, ref o, ref o1);
                tempPointCollection.AddPoint(nwCorner, ref o, ref o1);
                tempPointCollection.AddPoint(neCorner, ref o, ref o1);
                tempPointCollection.AddPoint(seCorner, ref o, ref o1);
                tempPointCollection.AddPoint(swCorner, ref o, ref o1);
                // The point collection becomes the returned polygon. Its spatial reference must be
                // set again because the earlier assignment went to the polygon object this line
                // replaces.
                polygon = (IPolygon)tempPointCollection;
                polygon.SpatialReference = spatialRsysem;
                // Project converts the polygon in place from the datum's geographic coordinates
                // into spatialReference.
                polygon.Project(spatialReference);
            }
            return polygon;
        }
        /// <summary>
        /// Same rectangle built from GetLBFormMapNum corners, but no spatial reference is assigned,
        /// so the coordinates are bare degrees. An undecodable number yields an empty polygon.
        /// </summary>
        public static IGeometry GetGeometryByMapNumber(string MapNumber)
        {
            double pLongitude1 = 0, pLongitude2 = 0, pLatitude1 = 0, pLatitude2 = 0;
            long pScale = 0;
            IPolygon polygon = new PolygonClass();
            if (GetLBFormMapNum(MapNumber, ref pLongitude1, ref pLongitude2, ref pLatitude1, ref pLatitude2, ref pScale))
            {
                IPoint swCorner = new PointClass();
                IPoint nwCorner = new PointClass();
                IPoint neCorner = new PointClass();
                IPoint seCorner = new PointClass();
                swCorner.PutCoords(pLongitude1, pLatitude1);
                nwCorner.PutCoords(pLongitude1, pLatitude2);
                neCorner.PutCoords(pLongitude2, pLatitude2);
                seCorner.PutCoords(pLongitude2, pLatitude1);
                IPointCollection tempPointCollection = new PolygonClass();
                object o = Type.Missing;
                object o1 = Type.Missing;
                tempPointCollection.AddPoint(swCorner, ref o, ref o1);
                tempPointCollection.AddPoint(nwCorner, ref o, ref o1);
                tempPointCollection.AddPoint(neCorner, ref o, ref o1);
                tempPointCollection.AddPoint(seCorner, ref o, ref o1);
                tempPointCollection.AddPoint(swCorner, ref o, ref o1);
                polygon = (IPolygon)tempPointCollection;
            }
            return polygon;
        }
        /// <summary>
        /// 根据2K的图号获得对应的多边形
        /// </summary>
        /// <param name="MapNumber"></param>
        /// <returns></returns>
        public static IGeometry GetGeometryBy2KMapNumber(string MapNumber)
        {
            double dSWX = 0, dSWY = 0, dNEX = 0, dNEY = 0;
            IPolygon polygon = new PolygonClass();
            // The corners come from the 3×3 split of the parent 1:5000 sheet. An invalid number
            // returns the empty polygon created above.
            if (GetLBFromMapNo2K(MapNumber, out dSWX, out dSWY, out dNEX, out dNEY))
            {
                IPoint swCorner = new PointClass();
                IPoint nwCorner = new PointClass();
                IPoint neCorner = new PointClass();
                IPoint seCorner = new PointClass();
                swCorner.PutCoords(dSWX, dSWY);
                nwCorner.PutCoords(dSWX, dNEY);
                neCorner.PutCoords(dNEX, dNEY);
                seCorner.PutCoords(dNEX, dSWY);
                IPointCollection tempPointCollection = new PolygonClass();
                object o = Type.Missing;
                object o1 = Type.Missing;
                tempPointCollection.AddPoint(swCorner, ref o, ref o1);
                tempPointCollection.AddPoint(nwCorner, ref o, ref o1);
                tempPointCollection.AddPoint(neCorner, ref o, ref o1);
                tempPointCollection.AddPoint(seCorner, ref o, ref o1);
                tempPointCollection.AddPoint(swCorner, ref o, ref o1);
                polygon = (IPolygon)tempPointCollection;
            }
            return polygon;
        }
        #endregion
        #region 实现新旧图幅之间的转换
        /// <summary>
        /// 实现新旧图幅之间的转换
        /// </summary>
        /// <param name="MapID"></param>
        /// <param name="bOldtoNew">新转旧为false，旧转新为true</param>
        /// <returns></returns>
        public static string MapIDTrans(string MapID, bool bOldtoNew)
        {
            // isTrue false at the end forces an empty-string result, whatever strMapID holds.
            bool isTrue = true;
            string strMapID = "";
            if (MapID != null)
            {
                string strOldMapID = MapID.Trim();
                if (strOldMapID != null || strOldMapID != "")
                {
                    // Passing false converts a three- or ten-character number to the hyphenated
                    // form. Passing true parses a hyphenated number back to the compact form.
                    if (!bOldtoNew)
                    {
                        //    H15B002003 => H-15-...
                        if (strOldMapID.Length == 3)
                        {
                            string strI = strOldMapID.Substring(0, 1);//A-V
                            int iJ = Convert.ToInt32(strOldMapID.Substring(1, 2));//43-54
                            // Only rows A to O and columns 43 to 54 are converted in either
                            // direction. For example "J50" becomes "J-50", while "P50" or "J60"
                            // gives "".
                            if (Convert.ToChar(strI) >= 'A' && Convert.ToChar(strI) <= 'O' && iJ > 42 && iJ < 55)
                            {
                                strMapID = strI + "-" + iJ.ToString();
                            }
                            else
                            {
                                isTrue = false;
                            }
                        }
                        else if (strOldMapID.Length == 10)
                        {
                            // The fields are the row letter, column, scale letter, iM (the middle
                            // group, a row from the north) and iN (the last group, a column from
                            // the west). Convert.ToInt32 throws on non-digits.
                            string strI = strOldMapID.Substring(0, 1);//A-V
                            int iJ = Convert.ToInt32(strOldMapID.Substring(1, 2));//43-54
                            string strK = strOldMapID.Substring(3, 1);//BCDEFGH
                            int iM = Convert.ToInt32(strOldMapID.Substring(4, 3));
                            int iN = Convert.ToInt32(strOldMapID.Substring(7, 3));
                            if (Convert.ToChar(strI) >= 'A' && Convert.ToChar(strI) <= 'O' && iJ > 42 && iJ < 55)
                            {
                                switch (strK)
                                {
                                    case "B":
                                        // For scale B the 2×2 quadrants are lettered row by row:
                                        // (1,1) A, (1,2) B, (2,1) C and (2,2) D. Out-of-range
                                        // groups set isTrue false before any text is built.
                                        if (iM <= 0 || iM >= 3 || iN <= 0 || iN >= 3)
                                        {
                                            isTrue = false;
                                            break;
                                        }
                                        strMapID = strI + "-" + iJ.ToString();
                                        if (iM == 1 && iN == 1)
                                        {
                                            strMapID = strMapID + "-" + "A";
                                        }
                                        if (iM == 1 && iN == 2)
                                        {
                                            strMapID = strMapID + "-" + "B";
                                        }
                                        if (iM == 2 && iN == 1)
                                        {
                                            strMapID = strMapID + "-" + "C";
                                        }
                                        if (iM == 2 && iN == 2)
                                        {
                                            strMapID = strMapID + "-" + "D";
                                        }
                                        break;
                                    case "C":
                                        if (iM <= 0 || iM >= 5 || iN <= 0 || iN >= 5)
                                        {
                                            isTrue = false;
                                            break;
                                        }
                                        strMapID = strI + "-" + iJ.ToString();
                                        // The 4×4 grid is numbered row by row and padded to two
                                        // digits: iM = 2, iN = 3 gives 7, so "J50C002003" becomes
                                        // "J-50-07".
                                        int iTemp = (iM - 1) * 4 + iN;
                                        if (iTemp < 10)
                                        {
                                            strMapID = strMapID + "-" + "0" + iTemp.ToString();
                                        }
                                        else
                                        {
                                            strMapID = strMapID + "-" + iTemp.ToString();
                                        }
                                        break;
                                    case "D":
                                        if (iM <= 0 || iM >= 13 || iN <= 0 || iN >= 13)
                                        {
                                            isTrue = false;
                                            break;
                                        }
                                        strMapID = strI + "-" + iJ.ToString();
                                        // The 12×12 grid is numbered row by row from 1 to 144 and
                                        // padded to three digits: "J50D002002" becomes "J-50-014".
                                        iTemp = (iM - 1) * 12 + iN;
                                        if (iTemp < 10)
                                        {
                                            strMapID = strMapID + "-" + "00" + iTemp.ToString();
                                        }
                                        else if (iTemp < 100)
                                        {
                                            strMapID = strMapID + "-" + "0" + iTemp.ToString();
                                        }
                                        else
                                        {
                                            strMapID = strMapID + "-" + iTemp.ToString();
                                        }
                                        break;
                                    case "E":
                                        if (iM <= 0 || iM >= 25 || iN <= 0 || iN >= 25)
                                        {
                                            isTrue = false;
                                            break;
                                        }
                                        strMapID = strI + "-" + iJ.ToString();
                                        // Each 1:100,000 sheet holds 2×2 E sheets, so the parent
                                        // is found by halving and rounding up: iM = 3, iN = 4
                                        // gives ((4/2) − 1)·12 + 5/2 = 14.
                                        iTemp = ((iM + 1) / 2 - 1) * 12 + (iN + 1) / 2;
                                        if (iTemp < 10)
                                        {
                                            strMapID = strMapID + "-" + "00" + iTemp.ToString();
                                        }
                                        else if (iTemp < 100)
                                        {
                                            strMapID = strMapID + "-" + "0" + iTemp.ToString();
                                        }
                                        else
                                        {
                                            strMapID = strMapID + "-" + iTemp.ToString();
                                        }
                                        // The parities pick the quadrant: odd row and odd column
                                        // give A, odd/even B, even/odd C and even/even D. So
                                        // "J50E003004" becomes "J-50-014-B".
                                        int iTempM = iM % 2;
                                        int iTempN = iN % 2;
                                        if (iTempM == 0 && iTempN == 0)
                                        {
                                            strMapID = strMapID + "-" + "D";
                                            break;
                                        }
                                        if (iTempM == 0 && iTempN == 1)
                                        {
                                            strMapID = strMapID + "-" + "C";
                                            break;
                                        }
                                        if (iTempM == 1 && iTempN == 0)
                                        {
                                            strMapID = strMapID + "-" + "B";
                                            break;
                                        }
                                        strMapID = strMapID + "-" + "A";
                                        break;
                                    case "F":
                                        if (iM <= 0 || iM >= 49 || iN <= 0 || iN >= 49)
                                        {
                                            isTrue = false;
                                            break;
                                        }
                                        strMapID = strI + "-" + iJ.ToString();
                                        // Each 1:100,000 sheet holds 4×4 F sheets. iM = 6, iN = 7
                                        // gives parent ((9/4) − 1)·12 + 10/4 = 14.
                                        iTemp = ((iM + 3) / 4 - 1) * 12 + (iN + 3) / 4;
                                        if (iTemp < 10)
                                        {
                                            strMapID = strMapID + "-" + "00" + iTemp.ToString();
                                        }
                                        else if (iTemp < 100)
                                        {
                                            strMapID = strMapID + "-" + "0" + iTemp.ToString();
                                        }
                                        else
                                        {
                                            strMapID = strMapID + "-" + iTemp.ToString();
                                        }
                                        // (iM + 3) % 4 equals (iM − 1) % 4, the position 0–3
                                        // inside the parent. Values 0–1 are the upper half and 2–3
                                        // the lower half, which gives quadrant A–D. For iM = 6 and
                                        // iN = 7 this is 1 and 2, so the quadrant is B.
                                        iTempM = (iM + 3) % 4;
                                        iTempN = (iN + 3) % 4;
                                        if (iTempM < 2 && iTempN < 2)
                                        {
                                            strMapID += "-" + "A";
                                        }
                                        else if (iTempM < 2 && iTempN < 4)
                                        {
                                            strMapID += "-" + "B";
                                        }
                                        else if (iTempM < 4 && iTempN < 2)
                                        {
                                            strMapID += "-" + "C";
                                        }
                                        else
                                        {
                                            strMapID += "-" + "D";
                                        }
                                        // The last digit comes from the parities in the same
                                        // pattern, 1 to 4. iM = 6 (even) and iN = 7 (odd) give 3,
                                        // so "J50F006007" becomes "J-50-014-B-3".
                                        iTempM = iM % 2;
                                        iTempN = iN % 2;
                                        if (iTempM == 0 && iTempN == 0)
                                        {
                                            strMapID += "-" + "4";
                                            break;
                                        }
                                        if (iTempM == 0 && iTempN == 1)
                                        {
                                            strMapID += "-" + "3";
                                            break;
                                        }
                                        if (iTempM == 1 && iTempN == 0)
                                        {
                                            strMapID += "-" + "2";
                                            break;
                                        }
                                        strMapID += "-" + "1";
                                        break;
                                    case "G":
                                        if (iM <= 0 || iM >= 97 || iN <= 0 || iN >= 97)
                                        {
                                            isTrue = false;
                                            break;
                                        }
                                        strMapID = strI + "-" + iJ.ToString();
                                        // Each 1:100,000 sheet holds 8×8 G sheets. iM = 10, iN = 3
                                        // gives parent ((17/8) − 1)·12 + 10/8 = 13.
                                        int iTempM2 = (iM + 7) / 8;
                                        int iTempN2 = (iN + 7) / 8;
                                        iTemp = (iTempM2 - 1) * 12 + iTempN2;
                                        if (iTemp < 10)
                                        {
                                            strMapID = strMapID + "-" + "00" + iTemp.ToString();
                                        }
                                        else if (iTemp < 100)
                                        {
                                            strMapID = strMapID + "-" + "0" + iTemp.ToString();
                                        }
                                        else
                                        {
                                            strMapID = strMapID + "-" + iTemp.ToString();
                                        }
                                        // The remainder mod 8, with 0 mapped to 8, is the position
                                        // inside the parent. iM = 10 → 2 and iN = 3 → 3 give (2 −
                                        // 1)·8 + 3 = 11, so "J50G010003" becomes "J-50-013-(11)".
                                        iTempM2 = iM % 8;
                                        iTempN2 = iN % 8;
                                        if (iTempN2 == 0)
                                        {
                                            iTempN2 = 8;
                                        }
                                        if (iTempM2 == 0)
                                        {
                                            iTempM2 = 8;
                                        }
                                        iTemp = (iTempM2 - 1) * 8 + iTempN2;
                                        if (iTemp < 10)
                                        {
                                            strMapID = strMapID + "-" + "(" + "0" + iTemp.ToString() + ")";
                                        }
                                        else
                                        {
                                            strMapID = strMapID + "-" + "(" + iTemp.ToString() + ")";
                                        }

                                        break;
                                    case "H":
                                        if (iM <= 0 || iM >= 193 || iN <= 0 || iN >= 193)
                                        {
                                            isTrue = false;
                                            break;
                                        }
                                        strMapID = strI + "-" + iJ.ToString();
                                        // Each 1:100,000 sheet holds 16×16 H sheets. iM = 20, iN =
                                        // 5 gives parent ((35/16) − 1)·12 + 20/16 = 13.
                                        iTempM2 = (iM + 15) / 16;
                                        iTempN2 = (iN + 15) / 16;
                                        iTemp = (iTempM2 - 1) * 12 + iTempN2;
                                        if (iTemp < 10)
                                        {
                                            strMapID = strMapID + "-" + "00" + iTemp.ToString();
                                        }
                                        else if (iTemp < 100)
                                        {
                                            strMapID = strMapID + "-" + "0" + iTemp.ToString();
                                        }
                                        else
                                        {
                                            strMapID = strMapID + "-" + iTemp.ToString();
                                        }
                                        // Pairs of H rows and columns form the 8×8 G-level cell:
                                        // (35 % 16)/2 + 1 = 2 and (20 % 16)/2 + 1 = 3 give (2 −
                                        // 1)·8 + 3 = 11.
                                        iTempM2 = (iM + 15) % 16 / 2 + 1;
                                        iTempN2 = (iN + 15) % 16 / 2 + 1;
                                        iTemp = (iTempM2 - 1) * 8 + iTempN2;
                                        if (iTemp < 10)
                                        {
                                            strMapID = strMapID + "-" + "(" + "0" + iTemp.ToString() + ")";
                                        }
                                        else
                                        {
                                            strMapID = strMapID + "-" + "(" + iTemp.ToString() + ")";
                                        }
                                        // The parities add a lowercase quadrant, here even/odd
                                        // giving "c", so "J50H020005" becomes "J-50-013-(11)-c".
                                        if (iM % 2 == 0 && iN % 2 == 0)
                                        {
                                            strMapID += "-" + "d";
                                            break;
                                        }
                                        if (iM % 2 == 0 && iN % 2 == 1)
                                        {
                                            strMapID += "-" + "c";
                                            break;
                                        }
                                        if (iM % 2 == 1 && iN % 2 == 0)
                                        {
                                            strMapID += "-" + "b";
                                            break;
                                        }
                                        strMapID += "-" + "a";
                                        break;
                                    // An unlisted scale letter leaves strMapID empty, so the
                                    // method returns "" even though isTrue stays true.
                                    default:
                                        break;
                                }
                            }
                            else
                            {
                                isTrue = false;
                            }
                        }
                    }
                    else //旧图幅转化新图幅
                    {
                        // Splitting on '-' gives 2 to 5 parts. The part count and the length of
                        // the third and fourth parts decide the target scale; anything else
                        // returns "".
                        string[] aStrMap = strOldMapID.Split('-');
                        if (aStrMap.Length >= 2)
                        {
                            
                            string strI = aStrMap[0];//A-H
                            // Convert.ToChar needs aStrMap[0] to be exactly one character, and
                            // Convert.ToInt32 needs a numeric column. Otherwise they throw out of
                            // this method, which has no catch.
                            int iJ = Convert.ToInt32(aStrMap[1]);
                          
                            if (Convert.ToChar(strI) >= 'A' && Convert.ToChar(strI) <= 'O' && iJ > 42 && iJ < 55)
                            {
                                if (aStrMap.Length == 2)
                                {
                                    // Two parts give the compact 1:1,000,000 form: "J-50" becomes
                                    // "J50".
                                    strMapID = strI + iJ.ToString();
                                }
                                else if (aStrMap.Length == 3)
                                {//BCDEFGH
                                    if (aStrMap[2].Length == 1)
                                    {//B
                                        if (Convert.ToChar(aStrMap[2]) >= 'A' && Convert.ToChar(aStrMap[2]) <= 'D')
                                        {
                                            // A quadrant letter is turned back into row and
                                            // column: 'C' gives offset 2, so iM = 2 and iN = 1,
                                            // and "J-50-C" becomes "J50B002001".
                                            int iTemp = Convert.ToChar(aStrMap[2]) - 'A';
                                            int iM = iTemp / 2 + 1;
                                            int iN = iTemp % 2 + 1;
                                            strMapID = strI + iJ.ToString() + "B" + iM.ToString("000") + iN.ToString("000");    
                                           
                                        }
                                        else
                                        {
                                            isTrue = false;
                                        }
                                    }
                                    else if (aStrMap[2].Length == 2)
                                    {
                                        if (Convert.ToInt32(aStrMap[2]) > 0 && Convert.ToInt32(aStrMap[2]) < 17)
                                        {
                                            int iTemp = Convert.ToInt32(aStrMap[2]);
                                            // The 1–16 index is turned back into row and column: 7
                                            // gives iM = 10/4 = 2 and iN = 7 % 4 = 3, so "J-50-07"
                                            // becomes "J50C002003".
                                            int iM = ((iTemp + 3) / 4);
                                            int iN = (iTemp % 4);
                                            if (iN == 0)
                                            {
                                                iN = 4;
                                            }
                                            strMapID = strI + iJ.ToString() + "C" + iM.ToString("000") + iN.ToString("000");
                                        }
                                        else
                                        {
                                            isTrue = false;
                                        }
                                    }
                                    else if (aStrMap[2].Length == 3)
                                    {
                                        if (Convert.ToInt32(aStrMap[2]) > 0 && Convert.ToInt32(aStrMap[2]) < 145)
                                        {
                                            int iTemp = Convert.ToInt32(aStrMap[2]);
                                            // Index 14 gives iM = 25/12 = 2 and iN = 14 % 12 = 2,
                                            // so "J-50-014" becomes "J50D002002".
                                            int iM = ((iTemp + 11) / 12);
                                            int iN = (iTemp % 12);
                                            if (iN == 0)
                                            {
                                                iN = 12;
                                            }
                                            strMapID = strI + iJ.ToString() + "D" + iM.ToString("000") + iN.ToString("000");
                                        }
                                        else
                                        {
                                            isTrue = false;
                                        }
                                    }
                                    else
                                    {
                                        isTrue = false;
                                    }
                                }
                                else if (aStrMap.Length == 4)
                                {
                                    if (aStrMap[3].Length == 1)
                                    {
                                        if (Convert.ToInt32(aStrMap[2]) > 0 && Convert.ToInt32(aStrMap[2]) < 145)
                                        {
                                            // A 1:100,000 index plus letter A–D gives an E sheet.
                                            // "014-B": the base column is 14 % 12 = 2 and the
                                            // parent row is 25/12 = 2. B adds +1 to the row and +2
                                            // to the column, giving iM = 3 and iN = 4, i.e.
                                            // "J50E003004".
                                            int iTemp = Convert.ToInt32(aStrMap[2]);
                                            int iN = iTemp % 12;
                                            if (iN == 0)
                                            {
                                                iN = 12;
                                            }
                                            switch (aStrMap[3])
                                            {
                                                case "A":
                                                    {
                                                        int iM = ((iTemp + 11) / 12 - 1) * 2 + 1;
                                                        iN = (iN - 1) * 2 + 1;

                                                        strMapID = strI + iJ.ToString() + "E" + iM.ToString("000") + iN.ToString("000");
                                                        break;
                                                    }
                                                case "B":
                                                    {
                                                        int iM = ((iTemp + 11) / 12 - 1) * 2 + 1;
                                                        iN = (iN - 1) * 2 + 2;

                                                        strMapID = strI + iJ.ToString() + "E" + iM.ToString("000") + iN.ToString("000");
                                                        break;
                                                    }
                                                case "C":
                                                    {
                                                        int iM = ((iTemp + 11) / 12 - 1) * 2 + 2;
                                                        iN = (iN - 1) * 2 + 1;

                                                        strMapID = strI + iJ.ToString() + "E" + iM.ToString("000") + iN.ToString("000");
                                                        break;
                                                    }
                                                case "D":
                                                    {
                                                        int iM = ((iTemp + 11) / 12 - 1) * 2 + 2;
                                                        iN = (iN - 1) * 2 + 2;

                                                        strMapID = strI + iJ.ToString() + "E" + iM.ToString("000") + iN.ToString("000");
                                                        break;
                                                    }
                                                default:
                                                    isTrue = false;
                                                    break;
                                            }
                                        }
                                        else
                                        {
                                            isTrue = false;
                                        }
                                    }
                                    else if (aStrMap[3].Length == 4)
                                    {
                                        // A four-character "(nn)" part is compared as a string, so
                                        // only "(01)" to "(64)" in two-digit form pass. "013-(11)"
                                        // gives iN = (1 − 1)·8 + 3 = 3 and iM = (2 − 1)·8 + 18/8 =
                                        // 10, i.e. "J50G010003".
                                        if (Convert.ToInt32(aStrMap[2]) > 0 && Convert.ToInt32(aStrMap[2]) < 145
                                            && aStrMap[3].CompareTo("(00)") > 0 && aStrMap[3].CompareTo("(65)") < 0)
                                        {
                                            int iTemp = Convert.ToInt32(aStrMap[2]);
                                            int iTempN = Convert.ToInt32(aStrMap[3].Substring(1, 2));
                                            int iM1 = iTemp % 12;
                                            if (iM1 == 0)
                                            {
                                                iM1 = 12;
                                            }
                                            int iN1 = iTempN % 8;
                                            if (iN1 == 0)
                                            {
                                                iN1 = 8;
                                            }
                                            int iN = (iM1 - 1) * 8 + iN1;
                                            iN1 = (iTempN + 7) / 8;
                                            int iM = ((iTemp + 11) / 12 - 1) * 8 + iN1;

                                            strMapID = strI + iJ.ToString() + "G" + iM.ToString("000") + iN.ToString("000");
                                        }
                                        else
                                        {
                                            isTrue = false;
                                        }
                                    }
                                    else
                                    {
                                        isTrue = false;
                                    }
                                }
                                else if (aStrMap.Length == 5)
                                {
                                    if (aStrMap[3].Length == 1)
                                    {
                                        // A letter and a digit 1–4 give an F sheet. "014-B-3"
                                        // gives row ((25/12) − 1)·4 + 0·2 + 2 = 6 and column (2 −
                                        // 1)·4 + 1·2 + 0 + 1 = 7, i.e. "J50F006007".
                                        if (Convert.ToInt32(aStrMap[4]) >= 1 && Convert.ToInt32(aStrMap[4]) <= 4)
                                        {
                                            int iTemp = Convert.ToInt32(aStrMap[2]);
                                            int iM1 = iTemp % 12;
                                            if (iM1 == 0)
                                            {
                                                iM1 = 12;
                                            }
                                            int iM = (Convert.ToChar(aStrMap[3]) - 'A') / 2;
                                            int iN = ((Convert.ToInt32(aStrMap[4]) + 1) / 2);
                                            iTemp = ((iTemp + 11) / 12 - 1) * 4 + iM * 2 + iN;
                                            int iN1 = (iM1 - 1) * 4 + (Convert.ToChar(aStrMap[3]) - 'A') % 2 * 2 + (Convert.ToInt32(aStrMap[4]) + 1) % 2 + 1;
                                            strMapID = strI + iJ.ToString() + "F" + iTemp.ToString("000") + iN1.ToString("000");
                                        }
                                        else
                                        {
                                            isTrue = false;
                                        }
                                    }
                                    else if (aStrMap[3].Length == 4)
                                    {
                                        // "(nn)" plus a letter A–D gives an H sheet. "013-(11)-C"
                                        // gives column (1 − 1)·16 + (3 − 1)·2 + 1 = 5 and row (2 −
                                        // 1)·16 + (2 − 1)·2 + 2 = 20, i.e. "J50H020005".
                                        if (Convert.ToChar(aStrMap[4]) >= 'A'
                                             && Convert.ToChar(aStrMap[4]) <= 'D'
                                             && (aStrMap[3].CompareTo("(00)") > 0
                                             && aStrMap[3].CompareTo("(65)") < 0)
                                             && Convert.ToInt32(aStrMap[2]) > 0
                                             && Convert.ToInt32(aStrMap[2]) < 145)
                                        {
                                            int iTemp = Convert.ToInt32(aStrMap[2]);
                                            int iTempN = Convert.ToInt32(aStrMap[3].Substring(1, 2));
                                            int iM1 = iTemp % 12;
                                            if (iM1 == 0)
                                            {
                                                iM1 = 12;
                                            }
                                            int iN1 = iTempN % 8;
                                            if (iN1 == 0)
                                            {
                                                iN1 = 8;
                                            }
                                            int iM = (Convert.ToChar(aStrMap[4]) - 'A') / 2 + 1;
                                            int iN = (Convert.ToChar(aStrMap[4]) - 'A') % 2 + 1;
                                            int iTemp1 = (iM1 - 1) * 16 + (iN1 - 1) * 2 + iN;
                                            iN1 = (iTempN + 7) / 8;
                                            iN = ((iTemp + 11) / 12 - 1) * 16 + (iN1 - 1) * 2 + iM;
                                            strMapID = strI + iJ.ToString() + "H" + iN.ToString("000") + iTemp1.ToString("000");
                                        }
                                        else
                                        {
                                            isTrue = false;
                                        }
                                    }
                                    else
                                    {
                                        isTrue = false;
                                    }
                                }
                                else
                                {
                                    isTrue = false;
                                }
                            }
                            else
                            {
                                isTrue = false;//大于等于X或小于A的情况
                            }
                        }
                    }
                }
                else
                {
                    isTrue = false;//图幅有误
                }
                
            }
            else
            {
                isTrue = false;//图幅有误
            }
            // Every rejected path returns "" instead of a partly built number.
            if (!isTrue)
            {
                return "";
            }
            else
            {
                return strMapID;
            }

        }

        #endregion

        #region 根据空间几何和比例尺得到图幅列表

        /// <summary>
        /// 根据空间几何从图幅要素类中查询相交的图幅号。
        /// </summary>
        /// <param name="pGeometry"></param>
        /// <param name="featureClass"></param>
        /// <param name="fieldNameOfFrame"></param>
        /// <returns></returns>
        public static System.Collections.Generic.List<string> GetMapIDs(IGeometry pGeometry, ESRI.ArcGIS.Geodatabase.IFeatureClass featureClass, string fieldNameOfFrame)
        {
            // Missing inputs return null rather than an empty list, so callers must test for both.
            if (featureClass == null || pGeometry == null)
            {
                return null;
            }
            // The wait cursor is shown during the search and restored before the normal return.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            ESRI.ArcGIS.Geodatabase.ISpatialFilter sf = new ESRI.ArcGIS.Geodatabase.SpatialFilterClass();
            sf.GeometryField = featureClass.ShapeFieldName;
            // The arc is wrapped as the only segment of a new polygon, and that polygon is used as
            // the filter shape.
            if (pGeometry is ESRI.ArcGIS.Geometry.ICircularArc) //圆弧不支持在Oracle中的空间查询。
            {
                IPolygon pNew = new PolygonClass();
                ISegmentCollection pSegColl = (ISegmentCollection)pNew;
                object missing = System.Type.Missing;
                object missing1 = System.Type.Missing;
                pSegColl.AddSegment((ESRI.ArcGIS.Geometry.ISegment)pGeometry, ref missing1, ref missing);
                sf.Geometry = pNew;
            }
            else
            {
                sf.Geometry = pGeometry;
            }
            sf.SpatialRel =  ESRI.ArcGIS.Geodatabase.esriSpatialRelEnum.esriSpatialRelIntersects;
            // Passing false to Search requests non-recycled features; features are read one at a
            // time until NextFeature returns null.
            ESRI.ArcGIS.Geodatabase.IFeatureCursor pFeatureCursor = featureClass.Search(sf, false);
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            ESRI.ArcGIS.Geodatabase.IFeature pFeature = null;
            pFeature = pFeatureCursor.NextFeature();
            while (pFeature != null)
            {
                // The field is looked up on every feature. A name that is not found gives -1 and
                // adds nothing, so a wrong field name yields an empty list rather than an error.
                int fieldIndex = pFeature.Fields.FindField(fieldNameOfFrame);
                if (fieldIndex > -1)
                {
                    // ToString on a null database value gives an empty string, so such features
                    // add "" to the list.
                    string frameValue = pFeature.get_Value(fieldIndex).ToString();
                    list.Add(frameValue);
                }

                pFeature = pFeatureCursor.NextFeature();
            }

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            return list;
        }

        public static System.Collections.Generic.List<string> GetMapIDs(long scaleFlag, IEnvelope envelope)
        {
            // Passes the envelope's bounds on unchanged, so the envelope must be in degrees like
            // the grid below.
            return GetMapIDs(scaleFlag, envelope.XMin, envelope.XMax, envelope.YMin, envelope.YMax);
        }

        public static System.Collections.Generic.List<string> GetMapIDs(long scaleFlag, double dXmin, double dXmax, double dYmin, double dYmax)
        {
            System.Collections.Generic.List<string> listMapIDs = new System.Collections.Generic.List<string>();  //保存当前图幅结果的图幅号集
            double xInterval = 0.03125;
            double yInterval = 0.020833333333333332;
            long lRowsCols = 0;  //横纵坐标个数
            string sScale = "A";
            // An unsupported scale returns an empty list. For 1000000 GetInterval succeeds but
            // keeps the 1:5000 step sizes.
            if (!GetInterval(scaleFlag, ref xInterval, ref yInterval, ref lRowsCols, ref sScale))
            {
                return listMapIDs;
            }
            long xDown = Convert.ToInt64((dXmax - dXmin) / xInterval);  //矩形范围的横坐标相隔的格数
            long yDown = Convert.ToInt64((dYmax - dYmin) / yInterval);  //矩形范围的纵坐标相隔的格数

            // Sampling steps one sheet size from each minimum to one step past each maximum, so
            // partly covered edge sheets are reached. For 50000 and x from 116.0 to 116.5, samples
            // fall at 116.0, 116.25, 116.5 and 116.75. Every result, repeats and empty strings
            // included, is added.
            for (double x = dXmin; x <= dXmax + xInterval; x += xInterval)
            {
                for (double y = dYmin; y <= dYmax + yInterval; y += yInterval)
                {
                    string mapNo = GetNewMapNumByXY(x, y, scaleFlag);
                    listMapIDs.Add(mapNo);
                }
            }

            return listMapIDs;
        }

        #endregion

        #region 内部方法（Internal Functions）

        //函数说明：根据经纬度(x, y)获向下取整的图号(以比例尺为1:5万为例)，如果错误则返回空("")
        //  形如：
        //      H50E001001 -- 新图名
        private static string GetNewMapNumByXY(double x, double y, long pScale)
        {
            string strI;
            string strJ;
            long lAssist;
            long colNo;
            long rowNo;
            string strAssist;
            double lJianJu;
            double lWeiJu;
            long x1, y1;
            try
            {

                // The 1e-8 degree nudge moves a value lying just below a grid line, through float
                // error, into the next cell up.
                x += 0.00000001;
                y += 0.00000001;
                // Row and column of the 1:1,000,000 cell: y = 39.9 gives row 10, letter 'J'; x =
                // 116.3 gives column 19 + 31 = 50, formatted "50".
                rowNo = (int)(y / 4) + 1;
                colNo = (int)(x / 6) + 31;
                char ch = Convert.ToChar(rowNo + 64);
                strI = ch.ToString();
                strJ = colNo.ToString("00");
                if (colNo > 60)
                {
                    return string.Empty;
                }
                lAssist = 0;
                strAssist = "A";
                lJianJu = 0;
                lWeiJu = 0;
                // An unknown scale returns an empty string. Otherwise the step sizes in degrees,
                // the grid count and the scale letter are filled.
                if (!GetInterval(pScale, ref lJianJu, ref lWeiJu, ref lAssist, ref strAssist))
                {
                    return string.Empty;
                }
                // 当前的比例尺为1： 100万
                if (pScale == 1000000)
                {
                    return strI + strJ;
                }
                else
                {
                    // 根据经纬度和比例尺计算 X,Y方向上的图幅行列坐标
                    x1 = lAssist - (int)((ModDouble(y, 4)) / lWeiJu);
                    y1 = (int)((ModDouble(x, 6) / lJianJu) + 1);
                    if (x1 > lAssist || y1 > lAssist)
                    {
                        return string.Empty;
                    }
                    // 根据下面格式生成最终图号
                    return strI + strJ +
                           strAssist +
                           x1.ToString("000")
                           + y1.ToString("000");
                }
            }
            catch (Exception e)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                return string.Empty;
            }
        }

        // 根据比例尺生成几种 经纬度差，横纵坐标个数
        private static bool GetInterval(long scaleFlag, ref double JinCha, ref double WeiCha, ref long lRowsCols, ref string sScale)
        {
            // These defaults, the 1:5000 step sizes, stay in place for 1000000, which only reports
            // success.
            JinCha = 0.03125; //用浮点数
            WeiCha = 0.020833333333333332;
            sScale = "A";
            lRowsCols = 0;
            bool success = true;
            switch (scaleFlag)
            {
                // Each step is 6/lRowsCols degrees of longitude by 4/lRowsCols of latitude. For
                // 1:5000 that is 6/192 = 0.03125 and 4/192 ≈ 0.0208.
                case 5000: // 5 千
                    sScale = "H";
                    lRowsCols = 192;
                    JinCha = 0.03125;
                    WeiCha = 0.020833333333333332;
                    break;
                case 10000: // 1 万
                    sScale = "G";
                    lRowsCols = 96;
                    JinCha = 0.0625;
                    WeiCha = 0.041666666666666664;
                    break;
                case 25000: // 2 万 5 千
                    sScale = "F";
                    lRowsCols = 48;
                    JinCha = 0.125;
                    WeiCha = 0.08333333333333333;
                    break;
                // For 1:50,000 the steps are 6/24 = 0.25 and 4/24 ≈ 0.1667, which GetNewMapNumByXY
                // divides into the offset within the cell.
                case 50000: // 5 万
                    sScale = "E";
                    lRowsCols = 24;
                    JinCha = 0.25;
                    WeiCha = 0.16666666666666666;
                    break;
                case 100000: // 10 万
                    sScale = "D";
                    lRowsCols = 12;
                    JinCha = 0.5;
                    WeiCha = 0.3333333333333333;
                    break;
                case 250000: // 25 万
                    sScale = "C";
                    lRowsCols = 4;
                    JinCha = 1.5;
                    WeiCha = 1;
                    break;
                case 500000: // 50 万
                    lRowsCols = 2;
                    sScale = "B";
                    JinCha = 3;
                    WeiCha = 2;
                    break;
                                       
                case 1000000: // 100 万
                    break;
                default:
                    success = false;
                    break;
            }
            return success;
        }

        // 取余的数学算法
        private static double ModDouble(double D, double op)
        {
            double iD;
            // The remainder uses a truncated quotient, so the result has the sign of D.
            // ModDouble(39.9, 4) = 39.9 − 9·4 = 3.9.
            long i = (int)(D / op);
            iD = D - i * op;
            return iD;
        }



        
        #endregion

        //获取二千分之一图名之中的1:5000图名
        public static string GetMapNOByName2K(string fileName)
        {
            // Returns the first 12 characters, the length of a 2K number, e.g. "H50H001001-5.tif"
            // becomes "H50H001001-5". Shorter names are returned whole, and null throws.
            string mapNO2K = fileName;
            if (fileName.Length > 12)
            {
                mapNO2K = fileName.Substring(0, 12);
            }
            return mapNO2K;
        }
    }

}
