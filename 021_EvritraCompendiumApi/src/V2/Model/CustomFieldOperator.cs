/*
 * Enumerates ten custom field operators without explicit numeric values.
 */
namespace Evritra.CompendiumApi.V2.Model
{
    public enum CustomFieldOperator
    {
        /// <summary>
        /// Values count up from zero in order, so reordering renumbers members.
        /// </summary>
        Equals,
        ExclusiveEquals,
        InclusiveEquals,
        DoesNotEqual,
        Contains,
        DoesNotContain,
        Missing,
        MissingOrBlank,
        Exists,
        ExistsWithValue
    }
}
