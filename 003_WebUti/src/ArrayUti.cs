/*
 * Static helpers for integer arrays: an in-place ascending sort and linear scans for the largest
 * and smallest value.
 */
using System.Web;
using System.Web.Configuration;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Management;

namespace WebUti
{
	/// <summary>
	/// ArrayUti 的摘要说明
	/// </summary>
	public class ArrayUti
	{
        /// <summary>
        /// 数组排序（从小到大）
        /// </summary>
        public static int[] ArraySortForMinToMax(int[] array)
        {
            // Sorts in place and returns the same array. Pass i swaps any smaller later value into
            // slot i. For {3,1,2}, pass 0 gives {1,3,2} and pass 1 gives {1,2,3}.
            int temp;
            int len = array.Length;
            for (int i = 0; i < len; i++)
            {
                for (int j = i; j < len; j++)
                {
                    if (array[i] > array[j])
                    {
                        temp = array[j];
                        array[j] = array[i];
                        array[i] = temp;
                    }
                }
            }
            return array;
        }

        /// <summary>
        /// 数组取最大值
        /// </summary>
        public static int GetArrayMaxValue(int[] array)
        {
            // An empty array returns 0.
            int temp = array.Length > 0 ? array[0] : 0;
            for (int i = array.Length - 1; i >= 0; i--)
            {
                if (array[i] > temp)
                    temp = array[i];
            }
            return temp;
        }

        /// <summary>
        /// 数组取最小值
        /// </summary>
        public static int GetArrayMinValue(int[] array)
        {
            // Indexes the first element directly, so an empty array throws
            // IndexOutOfRangeException.
            int minvalue = array[0];
            for (int i = 0; i < array.Length; i++)
                if (minvalue > array[i]) minvalue = array[i];
            return minvalue;
        }
	}
}
