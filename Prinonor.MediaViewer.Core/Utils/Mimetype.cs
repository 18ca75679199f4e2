/*
 * Represents a media type as top type, subtype, optional suffix and parameters. Parse and TryParse
 * split text such as "application/atom+xml; charset=utf-8" into these parts, and the constructor
 * validates them, so every instance holds non-blank names free of '/', '+' and ';'. ToString
 * writes the same layout back, and Matches compares two instances allowing "*" wildcards. The
 * caller's parameter dictionary is stored as given, without copying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Prinonor.MediaViewer.Core.Utils
{
    public class Mimetype
    {
        /// <summary>
        /// ValidateTypeName forbids all three separators inside a top type, subtype or suffix.
        /// </summary>
        public const char TypeSeparator = '/';
        public const char SuffixSeparator = '+';
        public const char ParametersSeparator = ';';

        /// <summary>
        /// Only the exact string "*" counts as a wildcard in Matches.
        /// </summary>
        public const string TypeAny = "*";

        public static readonly Mimetype Jpeg = new Mimetype(CommonTopType.Image, "jpeg");
        public static readonly Mimetype Png = new Mimetype(CommonTopType.Image, "png");
        public static readonly Mimetype Gif = new Mimetype(CommonTopType.Image, "gif");
        public static readonly Mimetype Pdf = new Mimetype(CommonTopType.Application, "pdf");
        public static readonly Mimetype Xml = new Mimetype(CommonTopType.Application, "xml");
        public static readonly Mimetype Ppt = new Mimetype(CommonTopType.Application, "ppt");
        public static readonly Mimetype ZipArchive = new Mimetype(CommonTopType.Application, "zip");
        public static readonly Mimetype Mp4 = new Mimetype(CommonTopType.Video, "mp4");

        public string TopType { get; }
        public string SubType { get; }
        public string Suffix { get; }
        public bool IsAnyTopType => TopType.Equals(TypeAny);
        public bool IsAnySubType => SubType.Equals(TypeAny);

        /// <summary>
        /// Never null: the constructor substitutes an empty dictionary when none is given.
        /// </summary>
        public IReadOnlyDictionary<string, string> Parameters { get; }

        /// <summary>
        /// Every check runs before any assignment, so invalid input throws and yields no instance.
        /// Names are not trimmed here, unlike in ParseInner; parameter values must be non-null,
        /// while keys are not validated.
        /// </summary>
        public Mimetype(string topType, string subType, string suffix = null,
                        IReadOnlyDictionary<string, string> parameters = null)
        {
            ValidateTypeName(topType);
            ValidateTypeName(subType);

            if (suffix != null)
            {
                ValidateTypeName(suffix);
            }

            if (parameters != null)
            {
                if (parameters.Values.Any(value => value == null))
                {
                    throw new ArgumentNullException(nameof(parameters), "A parameter value is null");
                }
            }

            TopType = topType;
            SubType = subType;
            Suffix = suffix;
            Parameters = parameters ?? new Dictionary<string, string>();
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            // Produces for example "application/atom+xml; charset=utf-8"; each parameter becomes
            // "; key=value" in the dictionary's enumeration order, unquoted.
            builder.AppendFormat("{0}{1}{2}", TopType, TypeSeparator, SubType);

            if (Suffix != null)
            {
                builder.AppendFormat("{0}{1}", SuffixSeparator, Suffix);
            }

            foreach (string key in Parameters.Keys)
            {
                builder.AppendFormat("{0} {1}={2}", ParametersSeparator, key, Parameters[key]);
            }

            return builder.ToString();
        }

        public static Mimetype Parse(string input)
        {
            // Lets ArgumentNullException for null input and ArgumentException for malformed text
            // propagate.
            ParseInner(input, out Mimetype mediaType);

            return mediaType;
        }

        public static bool TryParse(string input, out Mimetype mediaType)
        {
            try
            {
                // ArgumentNullException derives from ArgumentException, so null input also returns
                // false instead of throwing.
                ParseInner(input, out mediaType);
            }
            catch (ArgumentException)
            {
                mediaType = null;
                return false;
            }

            return true;
        }

        public bool Matches(Mimetype type)
        {
            if (IsAnyTopType || type.IsAnyTopType || TopType.Equals(type.TopType))
            {
                if (IsAnySubType || type.IsAnySubType || SubType.Equals(type.SubType))
                {
                    if (IsAnySubType || type.IsAnySubType || Suffix == type.Suffix)
                    {
                        return IsAnySubType || type.IsAnySubType || DictionariesEqual(Parameters, type.Parameters);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Null throws ArgumentNullException; blank names or names containing any separator throw
        /// ArgumentException. Inner spaces and '=' pass.
        /// </summary>
        private static void ValidateTypeName(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("", "The given type name is null");
            }

            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("The given type name is empty or contains only whitespaces");
            }

            var errStr = "The given type name is invalid. It may not include the {0} separator '{1}'";

            if (name.IndexOf(TypeSeparator) != -1)
            {
                throw new ArgumentException(string.Format(errStr,
                                                          "type", TypeSeparator));
            }

            if (name.IndexOf(SuffixSeparator) != -1)
            {
                throw new ArgumentException(string.Format(errStr,
                                                          "suffix", SuffixSeparator));
            }

            if (name.IndexOf(ParametersSeparator) != -1)
            {
                throw new ArgumentException(string.Format(errStr,
                                                          "parameters", ParametersSeparator));
            }
        }

        private static void ParseInner(string input, out Mimetype mediaType)
        {
            mediaType = null;

            if (input == null)
            {
                throw new ArgumentNullException(nameof(input), "The given input string is null");
            }

            // Only the first '/' splits, so "a/b/c" gives subtype "b/c", which the constructor
            // then rejects.
            int ind = input.IndexOf(TypeSeparator);

            if (ind == -1)
            {
                throw new ArgumentException("The given mediatype string contains no type separator");
            }

            string topType = input.Substring(0, ind);

            Dictionary<string, string> parameters = null;

            string subAndSuffixAndParameters = input.Substring(ind + 1);
            string subAndSuffix = subAndSuffixAndParameters;
            string suffix = null;
            ind = subAndSuffixAndParameters.IndexOf(SuffixSeparator);
            int indParameters = subAndSuffixAndParameters.IndexOf(ParametersSeparator);

            // A '+' marks the suffix only when it precedes any ';', so in "text/plain; a=b+c" the
            // plus stays inside the parameter value.
            if (ind != -1 && (indParameters == -1 || ind < indParameters))
            {
                subAndSuffix = subAndSuffixAndParameters.Substring(0, ind);

                // The suffix runs to the ';' or the end. Trace "atom+xml; charset=utf-8": '+' at
                // 4, ';' at 8, length 8-4-1 = 3, suffix "xml", subtype "atom".
                int indSuffixEnd = (indParameters == -1 ?
                                        subAndSuffixAndParameters.Length :
                                        indParameters) - ind - 1;

                suffix = subAndSuffixAndParameters.Substring(ind + 1, indSuffixEnd);
            }

            if (indParameters != -1)
            {
                // With a suffix the subtype was already cut at the '+', so it is cut at ';' only
                // when no suffix was found.
                if (suffix == null)
                {
                    subAndSuffix = subAndSuffixAndParameters.Substring(0, indParameters);
                }

                // Every ';'-separated piece must contain '='; a trailing ';' leaves an empty piece
                // and throws.
                string[] parameterInputs = subAndSuffixAndParameters.Substring(indParameters + 1)
                                                                    .Split(ParametersSeparator);

                parameters = new Dictionary<string, string>();

                foreach (string parameterInput in parameterInputs)
                {
                    ind = parameterInput.IndexOf('=');

                    if (ind == -1)
                    {
                        throw new ArgumentException(string.Format("The given parameter input " +
                                                                  "\"{0}\" is invalid because " +
                                                                  "it contains no = char",
                                                                  parameterInput));
                    }

                    // Keys and values are trimmed but not unquoted; a repeated key keeps its last
                    // value, and empty keys or values are accepted.
                    string key = parameterInput.Substring(0, ind).Trim();
                    string value = parameterInput.Substring(ind + 1).Trim();

                    parameters[key] = value;
                }
            }

            // Trimming happens only here, so " image / png " parses as image/png; parts left empty
            // after trimming fail in ValidateTypeName.
            mediaType = new Mimetype(topType.Trim(), subAndSuffix.Trim(), suffix?.Trim(), parameters);
        }

        /// <summary>
        /// Equal when counts match and every key of p1 is found in p2 with an ordinally equal
        /// value. Two nulls are equal; one null is not.
        /// </summary>
        private static bool DictionariesEqual(
                                IReadOnlyDictionary<string, string> p1,
                                IReadOnlyDictionary<string, string> p2)
        {
            if (p1 == null)
            {
                return p2 == null;
            }
            else if (p2 == null)
            {
                return false;
            }

            return p1.Count == p2.Count &&
                   p1.Keys.All(key => p2.ContainsKey(key) && p1[key].Equals(p2[key]));
        }
    }
}
