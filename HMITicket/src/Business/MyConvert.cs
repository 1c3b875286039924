using System.Globalization;

namespace HMITicket.Business;

public static class MyConvert
{
    /// <summary>
    /// Turns a stored setting back into its property's type; enums are read by name, flags as
    /// "A, B".
    /// </summary>
    public static object ChangeType(string value, Type type)
    {
        if (type.IsEnum)
            return Enum.Parse(type, value);
        return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }
}
