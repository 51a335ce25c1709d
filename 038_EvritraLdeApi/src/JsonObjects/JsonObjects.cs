/*
 * Defines Json.NET data shapes that map snake_case JSON keys onto C# properties for module and
 * device scan results, test and tool descriptions, execution requests, and start, progress,
 * message and finish events. The classes hold no logic. Json.NET fills them through their setters
 * when reading and uses their getters when writing. Nested shapes tie them together: event classes
 * embed Module, Device and execution-id objects. A single test or tool run is named by an exec_id
 * paired with a test_id or tool_id.
 */
using System.Collections.Generic;
using Evritra.LdeApi.Core.Enums;
using Evritra.LdeApi.Core.Marshal.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

// ReSharper disable InconsistentNaming

namespace Evritra.LdeApi.JsonObjects {

#region General
	/// <summary>
	/// With the default opt-out member serialization of [JsonObject], every public property is
	/// included, and each JsonProperty name replaces the C# property name as the JSON key.
	/// </summary>
	[JsonObject]
	class ProbeDeviceTest {

		[JsonProperty("diagnostic_info")]
		public ProbeDeviceDiagInfo DiagnosticInfo { get; set; }

		[JsonProperty("test_description")]
		public string TestDescription { get; set; }

		[JsonProperty("test_id")]
		public string TestId { get; set; }

		/// <summary>
		/// The attended flag is typed as string, so callers must compare text rather than read a
		/// bool.
		/// </summary>
		[JsonProperty("test_is_attended")]
		public string TestIsAttended { get; set; }

		[JsonProperty("test_name")]
		public string TestName { get; set; }

		[JsonProperty("test_opt_long_name")]
		public string TestLongName { get; set; }

		[JsonProperty("test_opt_short_name")]
		public string TestShortName { get; set; }

        /// <summary>
        /// The JSON holds an array of objects, and each object becomes one dictionary from key to
        /// parameter entry, so [{"a":{...},"b":{...}}] yields a list with one dictionary of two
        /// entries.
        /// </summary>
        [JsonProperty("test_parameters")]
		public List<Dictionary<string,ProbeDeviceTestParameter>> TestParameters { get; set; }

	}

	[JsonObject]
	class ProbeDeviceTestParameter {

		[JsonProperty("default_value")]
		public string DefaultValue { get; set; }

		[JsonProperty("description")]
		public string Description { get; set; }

		[JsonProperty("hint")]
		public string Hint { get; set; }

		[JsonProperty("id")]
		public string Id { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }

		/// <summary>
		/// Type and Visibility are integers here, while ScanTestParameter reads the same
		/// "visibility" key as a string, so the two parameter shapes cannot be swapped for each
		/// other.
		/// </summary>
		[JsonProperty("type")]
		public int Type { get; set; }

		[JsonProperty("visibility")]
		public int Visibility { get; set; }

	}

	[JsonObject]
	class ProbeDeviceTool {

		[JsonProperty("diagnostic_info")]
		public ProbeDeviceDiagInfo DiagnosticInfo { get; set; }

		[JsonProperty("tool_description")]
		public string ToolDescription { get; set; }

		[JsonProperty("tool_id")]
		public string ToolId { get; set; }

		[JsonProperty("tool_name")]
		public string ToolName { get; set; }

		[JsonProperty("tool_opt_long_name")]
		public string ToolLongName { get; set; }

		[JsonProperty("tool_opt_short_name")]
		public string ToolShortName { get; set; }

        /// <summary>
        /// Elements are typed object, so on reading Json.NET keeps each one untyped (a JObject for
        /// a JSON object) instead of mapping it to a parameter class.
        /// </summary>
        [JsonProperty("tool_parameters")]
		public List<object> ToolParameters { get; set; }

	}

	/// <summary>
	/// Unlike ToolGroupStart, this carries ResultCode, a string taken as given with no conversion
	/// to a number or enum.
	/// </summary>
	[JsonObject]
    class ToolGroupFinish
    {

		[JsonProperty("module")]
		public Module Module { get; set; }

		[JsonProperty("device")]
		public Device Device { get; set; }

		[JsonProperty("tool_group_id")]
		public int ToolGroupId { get; set; }

		[JsonProperty("result_code")]
		public string ResultCode { get; set; }

	}

	[JsonObject]
	class ToolGroupStart
	{
		[JsonProperty("module")]
		public Module Module { get; set; }

		[JsonProperty("device")]
		public Device Device { get; set; }

		[JsonProperty("tool_group_id")]
		public int ToolGroupId { get; set; }

	}

	[JsonObject]
	class ToolStart
	{
		[JsonProperty("module")]
		public Module Module { get; set; }

		[JsonProperty("tool_group_id")]
		public int ToolGroupId { get; set; }

		/// <summary>
		/// Uses the exec_id and tool_id pair from ToolExecutionId, the same shape that ToolFinish,
		/// ToolMessage and ToolProgress carry, so one run can be matched across these events.
		/// </summary>
		[JsonProperty("tool_execution_id")]
		public ToolExecutionId ToolExecutionId { get; set; }

		/// <summary>
		/// The timestamp is held as a string, and this class applies or checks no date format.
		/// </summary>
		[JsonProperty("timestamp")]
        public string Timestamp { get; set; }

	}

	[JsonObject]
	class UnloadedModule
	{

		[JsonProperty("module")]
		public Module Module { get; set; }

    }
#endregion

#region Specific

  [JsonObject]
	class AvailableModules
	{
	  /// <summary>
	  /// The JSON array of strings maps straight to an array, and a missing key leaves Modules null
	  /// rather than empty.
	  /// </summary>
	  [JsonProperty("available_modules")]
	  public string[] Modules { get; set; }
	}

  [JsonObject]
	class ScanDevice
	{
	  [JsonProperty("device")]
	  public Device Device { get; set; }

	  [JsonProperty("module")]
	  public Module Module { get; set; }

	  [JsonProperty("tests")]
	  public List<ScanTest> Tests { get; set; }

	  [JsonProperty("tools")]
	  public List<ScanTool> Tools { get; set; }

	}

	[JsonObject]
	class ScanTest
	{
	  [JsonProperty("test_id")]
	  public string Id { get; set; }

	  [JsonProperty("test_name")]
	  public string Name { get; set; }

	  /// <summary>
	  /// The same "diagnostic_info" key maps to DiagnosticType here but to ProbeDeviceDiagInfo in
	  /// ProbeDeviceTest, so each class decides how that object is read.
	  /// </summary>
	  [JsonProperty("diagnostic_info")]
	  public DiagnosticType DiagnosticType { get; set; }

	  [JsonProperty("test_is_attended")]
	  public string IsAttended { get; set; }

	  [JsonProperty("test_opt_short_name")]
	  public string ShortName { get; set; }

	  /// <summary>
	  /// Same array-of-dictionaries layout as ProbeDeviceTest.TestParameters, with
	  /// ScanTestParameter as the value type.
	  /// </summary>
	  [JsonProperty("test_parameters")]
	  public List<Dictionary<string, ScanTestParameter>> Parameters { get; set; }

	}

	[JsonObject]
	class ScanTool
	{
	  [JsonProperty("tool_id")]
	  public string Id { get; set; }

	  [JsonProperty("tool_name")]
	  public string Name { get; set; }

	  [JsonProperty("diagnostic_info")]
	  public DiagnosticType DiagnosticType { get; set; }

	  [JsonProperty("tool_description")]
	  public string Description { get; set; }

	}

	/// <summary>
	/// Its diagnostic_id is an int under the same key that TestStart, TestProgress, TestMessages
	/// and TestFinish carry.
	/// </summary>
	[JsonObject]
	class DiagnosticInfo
	{
	  [JsonProperty("diagnostic_id")]
	  public int DiagnosticId { get; set; }

	  [JsonProperty("device")]
	  public Device Device { get; set; }

	  [JsonProperty("module")]
	  public Module Module { get; set; }

	  [JsonProperty("result_code")]
	  public string ResultCode { get; set; }
	}

	[JsonObject]
	class DiagnosticType
	{
	  [JsonProperty("diagnostic_name")]
	  public string DiagnosticName { get; set; }

	  [JsonProperty("diagnostic_type")]
	  public int Type { get; set; }
	}

	[JsonObject]
	class ScanTestParameter
	{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("default_value")]
		public string DefaultValue { get; set; }

    [JsonProperty("description")]
		public string Description { get; set; }

    [JsonProperty("hint")]
		public string Hint { get; set; }

    [JsonProperty("name")]
		public string Name { get; set; }

    [JsonProperty("type")]
		public int Type { get; set; }

    [JsonProperty("visibility")]
		public string Visibility { get; set; }
	}

	[JsonObject]
	class TestExecution
	{
		/// <summary>
		/// When writing, the enumerable becomes a JSON array, and under Json.NET's default null
		/// handling a null Parameters is written as "params": null, not as an empty array.
		/// </summary>
		[JsonProperty("params")]
		public IEnumerable<ExecutionParameter> Parameters { get; set; }

		/// <summary>
		/// This test_id is a string, unlike the int under the same key in TestExecutionId.
		/// </summary>
		[JsonProperty("test_id")]
		public string Id { get; set; }
	}

	/// <summary>
	/// Both ids are ints, so JSON numbers are expected here. TestStart, TestProgress, TestMessages
	/// and TestFinish embed this pair to name one execution.
	/// </summary>
	[JsonObject]
	public class TestExecutionId
	{
		[JsonProperty("exec_id")]
		public int ExecutionId { get; set; }

		[JsonProperty("test_id")]
		public int TestId { get; set; }
	}

	[JsonObject]
	class TestFinish
	{

		[JsonProperty("diagnostic_id")]
		public int DiagnosticId { get; set; }

		[JsonProperty("module")]
		public Module Module { get; set; }

		[JsonProperty("test_execution_id")]
		public TestExecutionId ExecutionId { get; set; }

		[JsonProperty("test_result")]
		public TestResult Result { get; set; }

		[JsonProperty("time_duration")]
		public int Duration { get; set; }

	}

	[JsonObject]
	public class TestMessage
	{
		[JsonProperty("message_text")]
		public string Text { get; set; }

		/// <summary>
		/// No enum converter is attached, so Json.NET's default applies: the enum is written as its
		/// number and read from a number or a matching name.
		/// </summary>
		[JsonProperty("msg_type")]
		public TestMessageType Type { get; set; }
	}

	[JsonObject]
	public class TestResult
	{
		[JsonProperty("test_result_int")]
		public int Code { get; set; }

		[JsonProperty("test_result_str")]
		public string Description { get; set; }
	}

/// <summary>
/// Progress is a plain int, and this class sets no range on it.
/// </summary>
[JsonObject]
	class TestProgress
	{
		[JsonProperty("diagnostic_id")]
		public int DiagnosticId { get; set; }

		[JsonProperty("module")]
		public Module Module { get; set; }

		[JsonProperty("test_execution_id")]
		public TestExecutionId TestExecutionId { get; set; }

		[JsonProperty("test_progress")]
		public int Progress { get; set; }
	}

	[JsonObject]
	class TestMessages {

		[JsonProperty("diagnostic_id")]
		public int DiagnosticId { get; set; }

		[JsonProperty("module")]
		public Module Module { get; set; }

		[JsonProperty("test_execution_id")]
		public TestExecutionId TestExecutionId { get; set; }

		[JsonProperty("test_message")]
		public TestMessage Message { get; set; }

		[JsonProperty("timestamp")]
		public string Timestamp { get; set; }

	}

	[JsonObject]
	class TestStart
	{
		[JsonProperty("diagnostic_id")]
		public int DiagnosticId { get; set; }

		[JsonProperty("module")]
		public Module Module { get; set; }

		[JsonProperty("test_execution_id")]
		public TestExecutionId ExecutionId { get; set; }
	}

	[JsonObject]
	class PayloadToGetTestTool
	{
		[JsonProperty("module_id")]
		public string ModuleId { get; set; }

		[JsonProperty("device_ids")]
		public string[] DevicesId { get; set; }

		/// <summary>The body of a supported tests or tools query.</summary>
		[JsonObject]
		internal class PayloadBase<T>
		{
			/// <summary>
			/// Json.NET can build the object through this constructor by matching the parameter
			/// name modules to the "modules" key. For example, wrapping an array of
			/// PayloadToGetTestTool writes {"modules":[{"module_id":...,"device_ids":[...]}]}.
			/// </summary>
			public PayloadBase(T modules)
			{
				Modules = modules;
			}

			[JsonProperty("modules")]
			public T Modules { get; set; }
		}
	}

	[JsonObject]
	class ToolExecution
	{
		/// <summary>
		/// Mirrors TestExecution with tool_id in place of test_id, and a null Parameters is
		/// likewise written as "params": null.
		/// </summary>
		[JsonProperty("params")]
		public IEnumerable<ExecutionParameter> Parameters { get; set; }

		[JsonProperty("tool_id")]
		public string Id { get; set; }
	}

	/// <summary>
	/// Same exec_id pairing as TestExecutionId but keyed by tool_id. This is the id type that
	/// ToolStart, ToolFinish, ToolMessage and ToolProgress use.
	/// </summary>
	[JsonObject]
	class ToolExecutionId
	{
		[JsonProperty("exec_id")]
		public int ExecutionId { get; set; }

		[JsonProperty("tool_id")]
		public int ToolId { get; set; }
	}

	[JsonObject]
	class ToolFinish
	{
		[JsonProperty("module")]
		public Module Module { get; set; }

		[JsonProperty("tool_group_id")]
		public int ToolGroupId { get; set; }

		[JsonProperty("tool_execution_id")]
		public ToolExecutionId ToolExecutionId { get; set; }

		[JsonProperty("tool_result")]
		public ToolResult Result { get; set; }

		[JsonProperty("timestamp")]
		public string Timestamp { get; set; }
	}

	[JsonObject]
	class ToolMessage
	{
		[JsonProperty("module")]
		public Module Module { get; set; }

		[JsonProperty("tool_group_id")]
		public int ToolGroupId { get; set; }

		[JsonProperty("tool_execution_id")]
		public ToolExecutionId ToolExecutionId { get; set; }

		/// <summary>
		/// Tool messages reuse the TestMessage shape, so they share its "msg_type" key.
		/// </summary>
		[JsonProperty("tool_message")]
		public TestMessage Message { get; set; }
	}

	[JsonObject]
	class ToolProgress
	{
		[JsonProperty("module")]
		public Module Module { get; set; }

		[JsonProperty("tool_group_id")]
		public int ToolGroupId { get; set; }

		[JsonProperty("tool_execution_id")]
		public ToolExecutionId ToolExecutionId { get; set; }

		[JsonProperty("tool_progress")]
		public int Progress { get; set; }
	}

	/// <summary>
	/// Mirrors TestResult: an integer code plus its text, under tool_-prefixed keys.
	/// </summary>
	[JsonObject]
	class ToolResult
	{
		[JsonProperty("tool_result_int")]
		public int Code { get; set; }

		[JsonProperty("tool_result_str")]
		public string Description { get; set; }
	}
#endregion
}
//Objects that helps to serialize JSON message.
