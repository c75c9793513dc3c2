/*
 * Turns a mouse wheel gesture into text and back, in the form of modifier keys, a '+' and an
 * action name, or just the action name. ConvertFrom splits the text at its last '+' and hands each
 * part to the converters that TypeDescriptor finds for MouseWheelAction and ModifierKeys.
 * ConvertTo asks the same converters for text and joins the results. Whenever a step cannot
 * produce a result, both methods fall back to the TypeConverter base.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;

namespace QuaneniaSoftware.Windows.Input
{
    /// <summary>
    /// Converts a <see cref="MouseWheelGesture"/> object to and from other types.
    /// </summary>
    public class MouseWheelGestureConverter : TypeConverter
    {
        /// <summary>
        /// Text is split at the last occurrence of this character, so any '+' signs before it stay
        /// with the modifiers text.
        /// </summary>
        private const char ModifierDelimiter = '+';

        /// <summary>
        /// Determines whether the specified action is a defined <see cref="MouseWheelAction"/> value.
        /// </summary>
        internal static bool IsDefinedMouseWheelAction(MouseWheelAction action)
        {
            // Compares the enum values numerically, so any value from None to AnyDelta inclusive
            // passes.
            return action >= MouseWheelAction.None && action <= MouseWheelAction.AnyDelta;
        }

        /// <summary>
        /// Determines whether an object of the specified type can be converted to a <see cref="MouseWheelGesture"/>.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only string input is accepted; every other source type is refused.
            return sourceType == typeof(string);
        }

        /// <summary>
        /// Determines whether a <see cref="MouseWheelGesture"/> can be converted to the specified type.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // A gesture is judged convertible only when the context holds one as its instance, so
            // a call without a context returns false even for a string target.
            if (context == null || context.Instance == null)
                return false;

            if (destinationType != typeof(string))
                return false;

            MouseWheelGesture gesture = context.Instance as MouseWheelGesture;
            if (gesture == null)
                return false;

            // The same validity checks as MouseWheelGestureValueSerializer.CanConvertToString,
            // applied to the context's gesture.
            if (!ModifierKeysConverter.IsDefinedModifierKeys(gesture.Modifiers))
                return false;

            return IsDefinedMouseWheelAction(gesture.MouseWheelAction);
        }

        /// <summary>
        /// Attempts to convert the specified object to a <see cref="MouseWheelGesture"/>.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value != null)
            {
                string text = value as string;
                if (text != null)
                {
                    text = text.Trim();
                    // Null or all-whitespace text does not fail; it yields a gesture with no
                    // action and no modifiers.
                    if (string.IsNullOrEmpty(text))
                        return new MouseWheelGesture(MouseWheelAction.None, ModifierKeys.None);

                    string modifiersText;
                    string actionText;
                    // For "Control+Shift+PositiveDelta", index points at the second '+', giving
                    // the modifiers "Control+Shift" and the action "PositiveDelta".
                    int index = text.LastIndexOf(ModifierDelimiter);
                    if (index >= 0)
                    {
                        modifiersText = text.Substring(0, index);
                        actionText = text.Substring(index + 1);
                    }
                    else
                    {
                        modifiersText = string.Empty;
                        actionText = text;
                    }

                    TypeConverter actionConverter = TypeDescriptor.GetConverter(typeof(MouseWheelAction));
                    if (actionConverter != null)
                    {
                        object action = actionConverter.ConvertFrom(context, culture, actionText);
                        if (action != null)
                        {
                            // Text such as "+PositiveDelta" also lands here, because index 0
                            // leaves an empty modifiers part.
                            if (string.IsNullOrEmpty(modifiersText))
                                return new MouseWheelGesture((MouseWheelAction)action);

                            TypeConverter modifiersConverter = TypeDescriptor.GetConverter(typeof(ModifierKeys));
                            if (modifiersConverter != null)
                            {
                                object modifiers = modifiersConverter.ConvertFrom(context, culture, modifiersText);
                                // A gesture is built only when the modifiers text converts to a
                                // ModifierKeys value; otherwise control falls to the base call
                                // below.
                                if (modifiers is ModifierKeys)
                                    return new MouseWheelGesture((MouseWheelAction)action, (ModifierKeys)modifiers);
                            }
                        }
                    }
                }
            }

            // Reached for null or non-string values and for any failed step; the base
            // implementation reports the value as unconvertible.
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Attempts to convert a <see cref="MouseWheelGesture"/> to the specified type.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null)
                throw new ArgumentNullException("destinationType");

            if (destinationType == typeof(string))
            {
                // A null gesture becomes the empty string rather than an error.
                if (value == null)
                    return string.Empty;

                MouseWheelGesture gesture = value as MouseWheelGesture;
                if (gesture != null)
                {
                    string text = string.Empty;

                    TypeConverter modifiersConverter = TypeDescriptor.GetConverter(typeof(ModifierKeys));
                    if (modifiersConverter != null)
                    {
                        text = text + modifiersConverter.ConvertTo(context, culture, gesture.Modifiers, destinationType);
                        // The delimiter is added only after non-empty modifiers text, so a gesture
                        // without modifiers writes just its action name.
                        if (!string.IsNullOrEmpty(text))
                            text = text + ModifierDelimiter;
                    }

                    TypeConverter actionConverter = TypeDescriptor.GetConverter(typeof(MouseWheelAction));
                    // The cast with "as" means a non-string result from the action converter adds
                    // nothing to the text.
                    if (actionConverter != null)
                        text += actionConverter.ConvertTo(context, culture, gesture.MouseWheelAction, destinationType) as string;

                    return text;
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
