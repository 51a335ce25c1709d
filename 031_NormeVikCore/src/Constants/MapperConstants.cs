/*
 * Shared string and number constants used when mapping scan data: result codes, resource and
 * property keys, date and time-span format patterns, percentage bounds and prefixes for module
 * keys. Everything is static readonly, so the values are fixed once the type is initialized.
 */
namespace NormeVik.Core.Constants
{
    public static class MapperConstants
    {
        /// <summary>
        /// Appended to a key to form its description key, paired with the TEST_ prefix below.
        /// </summary>
        public static readonly string DESCRIPTION_SUFFIX = "_DESCRIPTION";
        /// <summary>
        /// A TimeSpan custom format in which the backslashes escape the colons. A span of 1 hour, 2
        /// minutes and 3 seconds renders as "01:02:03".
        /// </summary>
        public static readonly string ELAPSED_TIME = @"hh\:mm\:ss";
        public static readonly string FINAL_RESULT_CODE_FAIL = "FINAL_RESULT_CODE_FAIL";
        public static readonly string FINAL_RESULT_CODE_SUCCESS = "FINAL_RESULT_CODE_SUCCESS";
        /// <summary>
        /// Date format ISO 8601
        /// </summary>
        public static readonly string ISO_8601_DATE_FORMAT = "yyyy-MM-ddTHH:mm:ss";
        /// <summary>
        /// Date format ISO 8601
        /// </summary>
        public static readonly string ISO_8601_DATE_FORMAT_WITHOUT_SEPARATOR = "yyyyMMdd'T'HHmmss";
        /// <summary>
        /// Date foramt ISO 8601 with no timezone updated acording standard
        /// </summary>
		public static readonly string ISO_8601_DATE_FORMAT_ZERO_TIMEZONE = "yyyy-MM-dd'T'HH:mm:ss'Z'";
        /// <summary>
        ///  Date foramt for Custom log folder generation
        /// </summary>
        public static readonly string CUSTOM_LOG_FILE_NAME_DATE_FORMAT = "yyyy-M-d_H-m-s";
        /// <summary>
        /// Key names used to label resource properties such as the display name, index, type and
        /// device identifier.
        /// </summary>
        public static readonly string PROPERTY_DISPLAY_NAME = "DISPLAY_NAME";
        public static readonly string RESOURCE_INDEX = "INDEX";
        public static readonly string RESOURCE_TYPE = "RESOURCE_TYPE";
        public static readonly int RESPONSE_CURRENT_LOOP = 1;
        public static readonly string RESULT_DESCRIPTION_FAIL = "FAIL";
        /// <summary>
        /// Progress runs from 0 at the start to 100 at completion, matching the integer percentage
        /// fields in the response types.
        /// </summary>
        public static readonly int START_PERCENTAGE = 0;
        public static readonly int COMPLETE_PERCENTAGE = 100;
        public static readonly string NETWORK_INTERFACES_INDEX = "1";
        public static readonly string RECOVER_BAD_SECTORS_TOOL_ID = "50";
        /// <summary>
        /// The text UTC is written as a literal, so the value should already be in UTC before it is
        /// formatted. The yy gives a two-digit year.
        /// </summary>
        public static readonly string RFC_2822_DATE_FORMAT = "ddd, dd MMM yy HH:mm:ss 'UTC'";
        public static readonly string STORAGE_MODULE_NAME = "storage";
        /// <summary>
        /// Pass and fail texts for a whole test group, as distinct from the final result codes
        /// above.
        /// </summary>
        public static readonly string TEST_GROUP_RESULT_FAIL = "GROUP_RESULT_FAIL";
        public static readonly string TEST_GROUP_RESULT_SUCCESS = "GROUP_RESULT_SUCCESS";
        public static readonly string TEST_PREFIX = "TEST_";
        public static readonly string TEST_RESULT_FAILURE = "FAILURE";
        public static readonly string UDI = "UDI";

        /********************************* Module MSI key templates **********************************/
        public static readonly string ADAPTER_MODULE_TEMPLATE = "adapter_module_";

        /// <summary>
        /// Each of these three prefixes starts a module key for its component.
        /// </summary>
        public static readonly string LDE_MODULE_TEMPLATE = "lde_module_";

        public static readonly string LDAR_MODULE_TEMPLATE = "ldar_module_";
    }
}
