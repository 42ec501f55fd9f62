/*
 * Holds two tester options, a flag for marking the UUT and the path to an external key-generation
 * executable, as a bindable record serialized through JsonAdvConverter. Setters go through the
 * base SetProperty, and the JsonDefaultValue attributes give the values used when the JSON omits a
 * property. Equality, hashing and ToString are written out by hand, and each combines the base
 * record's members with both fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using IDEA.MVVM;
using IDEA.Settings.Attributes;
using IDEA.Settings.Serialization;

namespace iDEA.TestExecutive.Example.Tests
{
    [JsonConverter(typeof(JsonAdvConverter))]
    public record CustomTesterSettings : BindableRecordBase
    {
        /// <summary>
        /// Key under which the settings manager stores this node; DiagnosticSecurity looks the
        /// settings up by this name.
        /// </summary>
        public const string Node = "testerSettings";

        private bool _markUUT;
        private string _securityKeyGenFile;

        /// <summary>
        /// Base record equality compares this type, so an instance of a derived record never equals
        /// a CustomTesterSettings.
        /// </summary>
        protected override Type EqualityContract => typeof(CustomTesterSettings);

        [JsonDefaultValue(true)]
        [JsonProperty("markUUT")]
        public bool MarkUUT
        {
            get => _markUUT;
            set => SetProperty(ref _markUUT, value);
        }

        [JsonDefaultValue(@"C:\iDEA\VSIM\VSIM_security_key_gen_tool.exe")]
        [JsonProperty("securityKeyGenFile")]
        public string SecurityKeyGenFile
        {
            get => _securityKeyGenFile;
            set => SetProperty(ref _securityKeyGenFile, value);
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("CustomTesterSettings");
            builder.Append(" { ");
            // A true result means members were written, so a space goes before the closing brace.
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }

        protected override bool PrintMembers(StringBuilder builder)
        {
            if (base.PrintMembers(builder))
            {
                builder.Append(", ");
            }
            builder.Append("MarkUUT = ");
            builder.Append(MarkUUT.ToString());
            builder.Append(", SecurityKeyGenFile = ");
            builder.Append(SecurityKeyGenFile);
            return true;
        }

        public override int GetHashCode()
        {
            // Each step multiplies the running hash by the same constant and adds the next field's
            // hash, so swapping the two fields' values changes the result.
            return ((base.GetHashCode() * -1521134295) + EqualityComparer<bool>.Default.GetHashCode(_markUUT)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_securityKeyGenFile);
        }

        public virtual bool Equals(CustomTesterSettings? other)
        {
            // A reference match returns at once; otherwise base equality must hold before the two
            // fields are compared.
            return (object)this == other || (base.Equals(other) && EqualityComparer<bool>.Default.Equals(_markUUT, other._markUUT) && EqualityComparer<string>.Default.Equals(_securityKeyGenFile, other._securityKeyGenFile));
        }
    }
}
