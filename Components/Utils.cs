namespace SYLELIX.Components
{
    public class Utils
    {
        /// <summary>
        /// 功能：截取字符串
        /// </summary>
        /// <param name="str">字符串</param>
        /// <param name="startIndex">起始位置</param>
        /// <param name="length">长度</param>
        public static string SubString(string str, int startIndex, int length)
        {
            return str.Substring(startIndex, length);
        }
    }
}
