/*
 * Validates a JSON string against a schema that NJsonSchema generates from type T, and throws when
 * the string does not conform. The schema is rebuilt on every call, with inheritance flattened and
 * extra properties allowed only when requested.
 */
using System;
using System.Text;
using NJsonSchema.Generation;
using NJsonSchema;
using NJsonSchema.NewtonsoftJson.Generation;

namespace NormeVik.Engine.Utils
{
    public class PayloadValidation
    {
        public static void ThrowIfNotValid<T>(string payload, bool allowAdditionalFields = false)
        {
            var validationErrorMessages = new StringBuilder();

            var schemaGeneratorSettings = new NewtonsoftJsonSchemaGeneratorSettings
            {
                FlattenInheritanceHierarchy = true,
                AlwaysAllowAdditionalObjectProperties = allowAdditionalFields
            };

            var schema = JsonSchema.FromType<T>(schemaGeneratorSettings);

            var errors = schema.Validate(payload);
            foreach (var error in errors)
            {
                validationErrorMessages.AppendLine(error.ToString());
            }

            // All errors are gathered one per line before throwing. The plain Exception message
            // also includes the full payload.
            if (validationErrorMessages.Length > 0)
            {
                throw new Exception($"Invalid JSON payload: {payload} sent by experience. \nErrors: {validationErrorMessages}");
            }
        }
    }
}
