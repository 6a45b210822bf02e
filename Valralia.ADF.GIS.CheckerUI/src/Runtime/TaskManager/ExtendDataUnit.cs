/*
 * Holds four text values named DLTB, GHJBNTTZ, XZQ and TDLYZYTKZBB, each starting as an empty
 * string, plus two static strings shared by all instances. ToString joins the non-empty values
 * into one semicolon-terminated string.
 */
namespace Valralia.ADF.GIS.CheckerUI.Runtime.TaskManager
{
    public class ExtendDataUnit
    {
        public string DLTB
        {
            get
            {
                return dltb;
            }
            set
            {
                dltb = value;
            }
        }
         string dltb = string.Empty;

         public string GHJBNTTZ
         {
             get
             {
                 return ghjbnttz;
             }
             set
             {
                 ghjbnttz = value;
             }
         }
         string ghjbnttz = string.Empty;

         public string XZQ
         {
             get
             {
                 return xzq;
             }
             set
             {
                 xzq = value;
             }
         }
         string xzq = string.Empty;

         public string TDLYZYTKZBB
         {
             get
             {
                 return tblyzytkzbb;
             }
             set
             {
                 tblyzytkzbb = value;
             }
         }
         string tblyzytkzbb = string.Empty;

         /// <summary>
         /// Static, so there is one value for the whole program; assigning it through any code
         /// changes what every reader sees.
         /// </summary>
         public static string extendDataType = string.Empty;

         public static string extendDataPath = string.Empty;

         /// <summary>
         /// Appends each value that is not string.Empty, in the fixed order DLTB, GHJBNTTZ, XZQ,
         /// TDLYZYTKZBB, and puts ";" after each one. With DLTB "a" and XZQ "b" the result is
         /// "a;b;", and with all four empty it is "". A value set to null does not equal
         /// string.Empty, so it adds a lone ";".
         /// </summary>
         public override string ToString()
         {
             string str = string.Empty;
             if (dltb != string.Empty)
             {
                 str = str + dltb + ";";
             }
             if (ghjbnttz != string.Empty)
             {
                 str = str + ghjbnttz + ";";
             }
             if (xzq != string.Empty)
             {
                 str = str + xzq + ";";
             }
             if (tblyzytkzbb != string.Empty)
             {
                 str = str + tblyzytkzbb + ";";
             }
             return str;
         }
    }
}
