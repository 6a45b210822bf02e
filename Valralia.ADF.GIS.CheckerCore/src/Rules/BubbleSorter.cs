/*
 * Sorts an array of CrossesFeature in place by ascending DistanceToFromPoint, using a bubble sort
 * that stops early once a full pass makes no swap.
 */
namespace Valralia.ADF.GIS.CheckerCore.Rules
{
     /// <summary>
    /// 水系流向要素冒泡排序
     /// </summary>
     public   class BubbleSorter
    {
         public BubbleSorter()
         {
         }

         /// <summary>
         /// 冒泡排序
         /// </summary>
         /// <param name="list"></param>
         public void Sort(ref CrossesFeature[] list)
         {
             int i, j;
             CrossesFeature col;

             bool finished = false;
             j = 1;
             while ((j < list.Length) && (!finished))
             {
                 finished = true;

                 // After pass j, the j largest distances are settled at the end, so each pass
                 // checks one fewer pair. Equal distances are never swapped, so ties keep their
                 // input order.
                 for (i = 0; i < list.Length - j; i++)
                 {
                     if (list[i].DistanceToFromPoint > list[i + 1].DistanceToFromPoint)
                     {   // exchange elements
                         finished = false;
                         col = list[i];
                         list[i] = list[i + 1];
                         list[i + 1] = col;
                     }
                 }
                 j++;
             }
         }
    }
}
