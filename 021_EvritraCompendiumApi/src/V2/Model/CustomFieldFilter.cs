namespace Evritra.CompendiumApi.V2.Model
{
    /// <summary>
    /// One custom-field condition. It is serialized into the custom_fields list by the agent's
    /// query builder and carries no data-contract attributes.
    /// </summary>
    public sealed class CustomFieldFilter
    {
        //Custom fields currently supported by the API:
        //Field             values
        //metadata_date     any date or datetime
        //metadata_time     any valid time value (there is currently an issue querying on this. The CMS requires a different time value and will fail when querying with the same values you publish)
        //metadata_text     any string
        //metadata_numeric  any number (there is currently an issue querying on this. You must currently drop the last 2 digits of your number) I.E $12,345,678.99 will be 123456
        //metadata_color    any valid color value ( #FF0000 )
        //metadata_image    any string (not sure on this... We have found that you don't need to have a value to query on this)

        //All fields except for 'exists' will return an empty array if they encounter a type mismatch (currently all requests will throw a data type mismatch error instead of returnng an empty array)
        //eq	equals
        //eq-and	exclusive equals
        //eq-or	inclusive equals
        //ne	does not equal
        //co	contains
        //nc	doesn't contain
        //missing	any key with a value of empty, empty string, or null
        //missing-or-blank	returns any key regardless of if it exits in the document or what its value is
        //exists	returns any key regardless of if it exits in the document or what its value is (currently this does not function as intended. We will update you when this works as intended)
        //exists-with-value returns any key regardless of if it exits in the document or what its value is, but requires a non-empty value

        public CustomFieldFilter Clone()
        {
            // A shallow copy, which is enough because all members are strings or an enum.
            return ( CustomFieldFilter )this.MemberwiseClone();
        }

        public string FieldName { get; set; }
        public string Value { get; set; }
        public CustomFieldOperator Operator { get; set; }
    }
}
