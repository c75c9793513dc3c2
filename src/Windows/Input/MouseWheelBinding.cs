using System.Windows.Input;
using System;
using System.Globalization;

namespace QuaneniaSoftware.Windows.Input
{
    /// <summary>
    /// Represents how application logic binds a command to an input that is specified by a mouse wheel gesture.
    /// </summary>
    public class MouseWheelBinding : InputBinding
    {
        private static object syncRoot = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseWheelBinding"/> class.
        /// </summary>
        public MouseWheelBinding() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseWheelBinding"/> class, using the specified command and gesture.
        /// </summary>
        /// <param name="command"> The <see cref="T:System.Windows.Input.ICommand" /> for the binding.</param>
        /// <param name="gesture">The <see cref="T:QuaneniaSoftware.Windows.Input.MouseWheelGesture" /> instance that acts as a declarative description of the input that executes the command.</param>
        public MouseWheelBinding(ICommand command, MouseWheelGesture gesture) : base(command, gesture) { }

        /// <summary>
        /// Gets or sets the <see cref="MouseWheelGesture"/> that acts as a declarative description of the input that executes the command.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(MouseWheelGestureConverter))]
        [System.Windows.Markup.ValueSerializer(typeof(MouseWheelGestureValueSerializer))]
        public override InputGesture Gesture
        {
            get
            {
                return base.Gesture as MouseWheelGesture;
            }
            set
            {
                if (!(value is MouseWheelGesture))
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, Properties.Resources.SpecificGestureTypeExpected, typeof(MouseWheelGesture)));

                base.Gesture = value;
            }
        }

        /// <summary>
        /// Gets or sets the action of the <see cref="MouseWheelGesture"/> that is the <see cref="InputBinding.Gesture"/> of this <see cref="InputBinding"/>.
        /// </summary>
        /// <value>
        /// The action of the <see cref="MouseWheelGesture"/> that is the <see cref="InputBinding.Gesture"/> of this <see cref="InputBinding"/>.
        /// If the gesture is null, then <see cref="MouseWheelAction.None"/> is returned.
        /// </value>
        /// <exception cref="ArgumentException"> The input gesture is not a valid type, such as a type that is null.</exception>
        public MouseWheelAction MouseWheelAction
        {
            get
            {
                lock (syncRoot)
                {
                    if (this.Gesture != null)
                        return ((MouseWheelGesture)this.Gesture).MouseWheelAction;

                    return MouseWheelAction.None;
                }
            }
            set
            {
                lock (syncRoot)
                {
                    if (this.Gesture == null)
                        this.Gesture = new MouseWheelGesture(value);
                    else
                        ((MouseWheelGesture)this.Gesture).MouseWheelAction = value;
                }
            }
        }
    }
}
