/*
 * Named string settings are read by id from the reference, with helpers that return a setting as a
 * comma-separated list or as an integer.
 */
using System;

namespace Zenmetor.ContractKiller3.Model
{
	public class PlayerRef : EntityRef
	{
		public string value;

		public static string GetString(IReference reference, string param)
		{
			PlayerRef pr = reference.Get<PlayerRef>(param);
			return pr.value;
		}

        /// <summary>
        /// Empty entries are kept, e.g. "a,,b" gives three items; a null value returns null.
        /// </summary>
        public static string[] GetList(IReference reference, string param)
        {
            String value = GetString(reference, param);
            string[] list = null;
            try
            {
                if (value != null)
                {
                    list = value.Split(new char[] { ',' });
                }
            }
            catch (Exception)
            {
            }
            return list;
        }

        /// <summary>
        /// Returns 0 when the value is null or not a whole number, since Parse throws and the catch
        /// swallows it; e.g. "12" gives 12 and "x" gives 0.
        /// </summary>
        public static int GetInt(IReference reference, string param)
        {
            var value = GetString(reference, param);
            int i = 0;
            try
            {
                i = Int32.Parse(value);
            }
            catch (Exception)
            {
            }
            return i;
        }
	};
}
