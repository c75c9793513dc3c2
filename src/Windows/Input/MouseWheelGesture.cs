using System.ComponentModel;
using System.Windows.Input;

namespace QuaneniaSoftware.Windows.Input
{
    /// <summary>
    /// Defines a mouse wheel input gesture that can be used to invoke a command.
    /// </summary>
    [System.Windows.Markup.ValueSerializer(typeof(MouseWheelGestureValueSerializer))]
    [TypeConverter(typeof(MouseWheelGestureConverter))]
    public class MouseWheelGesture : InputGesture
    {
        private ModifierKeys modifiers;
        private MouseWheelAction mouseWheelAction;

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseWheelGesture"/> class.
        /// </summary>
        public MouseWheelGesture() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseWheelGesture"/> class, using the specified action.
        /// </summary>
        /// <param name="mouseWheelAction">The action associated with this gesture.</param>
        public MouseWheelGesture(MouseWheelAction mouseWheelAction) : this(mouseWheelAction, ModifierKeys.None) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseWheelGesture"/> class, using the specified action and modifiers.
        /// </summary>
        /// <param name="mouseWheelAction">The action associated with this gesture.</param>
        /// <param name="modifiers">The modifiers associated with this gesture.</param>
        public MouseWheelGesture(MouseWheelAction mouseWheelAction, ModifierKeys modifiers)
        {
            if (!MouseWheelGestureConverter.IsDefinedMouseWheelAction(mouseWheelAction))
                throw new InvalidEnumArgumentException("mouseWheelAction", (int)mouseWheelAction, typeof(MouseWheelAction));
            if (!ModifierKeysConverter.IsDefinedModifierKeys(modifiers))
                throw new InvalidEnumArgumentException("modifiers", (int)modifiers, typeof(ModifierKeys));

            this.modifiers = modifiers;
            this.mouseWheelAction = mouseWheelAction;
        }

        /// <summary>
        /// Determines whether this gesture matches the input associated with the specified event arguments.
        /// </summary>
        /// <param name="targetElement">The target.</param>
        /// <param name="inputEventArgs">The input event data to compare this gesture to.</param>
        /// <returns><c>true</c> if the event data matches this gesture; otherwise, <c>false</c>.</returns>
        public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
        {
            if (this.MouseWheelAction == MouseWheelAction.None)
                return false;

            if (this.Modifiers != Keyboard.Modifiers)
                return false;

            MouseWheelEventArgs args = inputEventArgs as MouseWheelEventArgs;
            if (args == null)
                return false;

            if (args.Delta > 0)
                return this.MouseWheelAction != MouseWheelAction.NegativeDelta;

            if (args.Delta < 0)
                return this.MouseWheelAction != MouseWheelAction.PositiveDelta;

            return false;
        }

        /// <summary>
        /// Gets or sets the modifier keys associated with this gesture.
        /// </summary>
        public ModifierKeys Modifiers
        {
            get
            {
                return this.modifiers;
            }
            set
            {
                if (!ModifierKeysConverter.IsDefinedModifierKeys(value))
                    throw new InvalidEnumArgumentException("value", (int)value, typeof(ModifierKeys));

                this.modifiers = value;
            }
        }

        /// <summary>
        /// Gets or sets the mouse wheel action associated with this gesture.
        /// </summary>
        public MouseWheelAction MouseWheelAction
        {
            get
            {
                return this.mouseWheelAction;
            }
            set
            {
                if (!MouseWheelGestureConverter.IsDefinedMouseWheelAction(value))
                    throw new InvalidEnumArgumentException("value", (int)value, typeof(MouseWheelAction));

                this.mouseWheelAction = value;
            }
        }
    }
}
