using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Markup;

namespace QuaneniaSoftware.Windows.Input
{
    /// <summary>
    /// Converts instances of <see cref="MouseWheelGesture"/> to and from strings.
    /// </summary>
    public class MouseWheelGestureValueSerializer : ValueSerializer
    {
        /// <summary>
        /// Determines whether the specified string can be converted to a <see cref="MouseWheelGesture"/>.
        /// </summary>
        public override bool CanConvertFromString(string value, IValueSerializerContext context)
        {
            return true;
        }

        /// <summary>
        /// Determines whether the specified object can be converted to a string.
        /// </summary>
        public override bool CanConvertToString(object value, IValueSerializerContext context)
        {
            MouseWheelGesture gesture = value as MouseWheelGesture;
            if (gesture == null)
                return false;

            if (!ModifierKeysConverter.IsDefinedModifierKeys(gesture.Modifiers))
                return false;

            return MouseWheelGestureConverter.IsDefinedMouseWheelAction(gesture.MouseWheelAction);
        }

        /// <summary>
        /// Converts a string to a <see cref="MouseWheelGesture"/>.
        /// </summary>
        public override object ConvertFromString(string value, IValueSerializerContext context)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(MouseWheelGesture));
            if (converter != null)
                return converter.ConvertFromString(value);

            return base.ConvertFromString(value, context);
        }

        /// <summary>
        /// Converts a <see cref="MouseWheelGesture"/> to a string.
        /// </summary>
        public override string ConvertToString(object value, IValueSerializerContext context)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(MouseWheelGesture));
            if (converter != null)
                return converter.ConvertToInvariantString(value);

            return base.ConvertToString(value, context);
        }
    }
}
