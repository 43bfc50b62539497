using System.Globalization;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.IO
{
    /// <summary>
    /// A type that writes itself to one list item of a file and reads such an item back.
    /// </summary>
    public interface IPersistContent
    {
        string Save();

        /// <summary>
        /// Returns a new object read from text; the instance itself is left unchanged.
        /// </summary>
        object Read(string text);
    }

    public static partial class IoUtils
    {
        /// <summary>
        /// Builds a T from the list form <see cref="Format(object?, bool)"/> writes: a ModelParam from
        /// "initial,lower,upper,Fixed|Free,Implicit|Explicit", a PointD from "x,y", an enum from its
        /// name and any other convertible type from its invariant text.
        /// </summary>
        public static T MakeObject<T>(string text)
        {
            if (typeof(T) == typeof(ModelParam))
            {
                var fields = text.Split(',');
                object param = new ModelParam(ReadNumber(fields[0]), ReadNullableNumberInvariant(fields[1]), ReadNullableNumberInvariant(fields[2]))
                {
                    IsFixed = fields[3] == "Fixed",
                    IsImplicit = fields.Length > 4 && fields[4] == "Implicit"
                };
                return (T)param;
            }

            if (typeof(T) == typeof(PointD))
            {
                var fields = text.Split(',');
                object point = new PointD(ReadNumber(fields[0]), ReadNumber(fields[1]));
                return (T)point;
            }

            if (typeof(T).IsEnum)
            {
                return (T)Enum.Parse(typeof(T), text);
            }

            return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
