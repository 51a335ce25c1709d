/*
 * Contract for evaluating a message asynchronously into a MergedEvalResult, with actionType
 * defaulting to All when omitted.
 */
using GenericMessagingAddin.Model;
using System.Threading.Tasks;

namespace GenericMessagingAddin.Services.Evaluation
{
    public interface IMessageEvaluationAgent
    {
        Task<MergedEvalResult> EvaluateMessageAsync(Message message, bool requestRequired, EvaluteActionType actionType = EvaluteActionType.All);
    }
}
