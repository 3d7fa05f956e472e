using System.Globalization;

namespace ValtaNex.Models
{
    /// <summary>
    /// One request parameter. Value may be null; a query built from it leaves the parameter out.
    /// </summary>
    public class ParameterModel
    {
        public string Parameter { get; set; }

        public string Value { get; set; }

        public ParameterModel(string parameter, string value)
        {
            Parameter = parameter;
            Value = value;
        }

        public ParameterModel(string parameter, int value)
        {
            Parameter = parameter;
            Value = value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
