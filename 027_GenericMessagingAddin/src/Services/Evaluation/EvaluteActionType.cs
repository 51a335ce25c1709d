/*
 * Evaluation scope options; IMessageEvaluationAgent passes All when the caller gives none.
 */
namespace GenericMessagingAddin.Services.Evaluation
{
    public enum EvaluteActionType
    {
        All,
        OnlyRules,
        OnlyCategory
    }

}
