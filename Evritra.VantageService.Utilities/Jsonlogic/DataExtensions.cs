using System.Collections;

namespace Evritra.VantageService.Utilities.Jsonlogic
{
    public static class DataExtensions
    {
        /// <summary>
        /// A value of the filter data a rule runs on: the entry of a dictionary, else the property of that name;
        /// null when there is none.
        /// </summary>
        public static object GetValueByName(this object data, string name)
        {
            if (data is IDictionary dictionary)
            {
                return dictionary.Contains(name) ? dictionary[name] : null;
            }

            return data?.GetType().GetProperty(name)?.GetValue(data);
        }
    }
}
