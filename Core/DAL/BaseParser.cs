/*
 * Validates nodes of parsed JSON, where each object node is a `Dictionary<string, object>`, and
 * reports failures as exceptions built from `GlobalStrings` message formats. `CheckAttribute`
 * requires a key to be present and non-null, while `HasOptionalAttribute` reports absence with
 * `false` and only throws on a non-dictionary node or a type mismatch. Both use the same loose
 * type rule built on `IsNumeric`. `IsSnapshotRequestNedded` inspects a completed API call's error
 * separately from the JSON checks.
 */
using System;
using System.Collections.Generic;

namespace Core.DAL
{
    public static class BaseParser
    {
        /// <summary>
        /// The keys of the web socket envelope.
        /// </summary>
        public enum KnownAttributes
        {
            CorrelationId,
            ServiceId,
            Message,
            TransactionData
        }

        public enum LogAttributes
        {
            No,
            Yes
        }

        /// <summary>
        /// Returns true only when the error is of the API type and its code is 17; a call with no
        /// error, or any other error type or code, yields false.
        /// </summary>
        public static bool IsSnapshotRequestNedded(Core.DL.ApiCallCompletedEventArgs args)
        {
            if (args.Error != null)
            {
                if (args.Error.ErrorType == Core.DL.CallError.ErrorTypes.API && args.Error.Code == 17)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Extension on `object` so a node can be checked directly; when it returns without
        /// throwing, the key exists, is non-null, and passes the type rule.
        /// </summary>
        public static void CheckAttribute(this object jsonValue, string jsonKey, Type expectedType, string nodeDescription = "")
        {
            var root = jsonValue as Dictionary<string, object>;

            if (root == null)
            {
                throw new Exception(string.Format(GlobalStrings.ResponseStractureError, nodeDescription, jsonValue.GetType()));
            }

            if (!root.ContainsKey(jsonKey) || root[jsonKey] == null)
            {
                throw new Exception(string.Format(GlobalStrings.NoNodeWithName,nodeDescription,jsonKey));
            }

            try
            {
                var actualAttributeType = root[jsonKey].GetType();

                // Types need not match exactly when either side is numeric: expecting `long` with
                // an actual `double` passes, because `IsNumeric(typeof(long))` is true and the
                // negated clause becomes false.
                if (actualAttributeType != expectedType &&
                    !(IsNumeric(expectedType) || IsNumeric(actualAttributeType)))
                {
                    throw new Exception(string.Format(GlobalStrings.InvalidNodeType, nodeDescription, 
                        jsonKey, (jsonValue as Dictionary<string, object>)[jsonKey].GetType(), expectedType));
                }               
            }
            catch (Exception ex)
            {
                // The mismatch exception thrown just above is caught here too, so callers receive
                // a `NodeValidationError` message whose last argument is the `InvalidNodeType`
                // text.
                throw new Exception(string.Format(GlobalStrings.NodeValidationError, nodeDescription, jsonKey, ex.Message));
            }
        }

        /// <summary>
        /// A null node returns false instead of throwing, so optional sub-objects can be probed
        /// before being read.
        /// </summary>
        public static bool HasOptionalAttribute(this object jsonValue, string jsonKey, Type expectedType, string nodeDescription = "")
        {
            if (jsonValue != null)
            {
                var root = jsonValue as Dictionary<string, object>;

                if (root == null)
                {
                    throw new Exception(string.Format(GlobalStrings.ResponseStractureError, nodeDescription, jsonValue.GetType()));
                }

                if (jsonValue != null && root.ContainsKey(jsonKey) && root[jsonKey] != null)
                {
                    try
                    {
                        var actualAttributeType = root[jsonKey].GetType();

                        if (actualAttributeType != expectedType &&
                            !(IsNumeric(expectedType) || IsNumeric(actualAttributeType)))
                        {
                            throw new Exception(string.Format(GlobalStrings.InvalidNodeType, nodeDescription,
                                jsonKey, (jsonValue as Dictionary<string, object>)[jsonKey].GetType(), expectedType));
                        }
                        // True means the value is present and passed the type rule; a missing key
                        // or a null value both fall through to false.
                        return true;
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(string.Format(GlobalStrings.NodeValidationError, nodeDescription, jsonKey, ex.Message));
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Covers only `double`, `long`, `int` and `decimal`; a value such as `float` or `short`
        /// has to match the expected type exactly.
        /// </summary>
        private static bool IsNumeric(Type value)
        {
            return value == typeof(double) ||
                   value == typeof(long) ||
                   value == typeof(int) ||
                   value == typeof(decimal);
        }
    }
}
