using System;
using JsonLogic.Net;
using Newtonsoft.Json.Linq;

namespace Evritra.VantageService.Utilities.Jsonlogic
{
    public interface IJsonLogicProcessor
    {
        object Evaluate(JToken rule, object data);
    }

    /// <summary>
    /// JsonLogic rules (jsonlogic.com) evaluated by the JsonLogic.Net package, with the operators
    /// added through LogicOperators.
    /// </summary>
    public class LogicProcessor : IJsonLogicProcessor
    {
        private readonly IProcessJsonLogic _evaluator;

        public LogicProcessor()
            : this(new JsonLogicEvaluator(EvaluateOperators.Default))
        {
        }

        internal LogicProcessor(IProcessJsonLogic evaluator)
        {
            _evaluator = evaluator;
        }

        public object Evaluate(JToken rule, object data)
        {
            return _evaluator.Apply(rule, data);
        }
    }

    public static class LogicOperators
    {
        public static void AddOperator(string name, Func<IJsonLogicProcessor, JToken[], object, object> operation)
        {
            EvaluateOperators.Default.AddOperator(name, (evaluator, args, data) => operation(new LogicProcessor(evaluator), args, data));
        }
    }

    public static class LogicResultExtensions
    {
        /// <summary>
        /// JsonLogic truthiness: false, null, 0, "" and empty arrays are false.
        /// </summary>
        public static bool IsTruthy(this object value)
        {
            return global::JsonLogic.Net.ObjectExtensions.IsTruthy(value);
        }
    }
}
