using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using QuaneniaSoftware.Products.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace QuaneniaSoftware.Products {
	/// <summary>
	/// Represents an adorner that can be used to visually highlight a control that does not have a valid license.
	/// </summary>
	internal class LicenseAdorner : Adorner {
		private Rect adornerRect;
		private QuaneniaLicense license;

		/// <summary>
		/// Initializes a new instance of the <see cref="LicenseAdorner"/> class.
		/// </summary>
		/// <param name="license">The <see cref="QuaneniaLicense"/> instance used to verify the object.</param>
		/// <param name="adornedElement">An object that represents the UI element that was adorned.</param>
		public LicenseAdorner(QuaneniaLicense license, UIElement adornedElement) : base(adornedElement) {
			this.license = license;
		}

		/// <summary>
		/// When overridden in a derived class, participates in rendering operations that are directed by the layout system.
		/// </summary>
		/// <param name="drawingContext">The drawing context to use for drawing.</param>
		/// <remarks>
		/// NOTE - All values are hard-coded for efficiency.
		/// </remarks>
		protected override void OnRender(DrawingContext drawingContext) {
			var text = LicenseUI.Default.GetMessage(this.license, Message.InvalidLicense);

			var exceptionType = (LicenseAdornerPopup.KnownLicenseExceptionType)this.license.ExceptionType;
			if ((exceptionType == LicenseAdornerPopup.KnownLicenseExceptionType.UpgradeExpired) || (exceptionType == LicenseAdornerPopup.KnownLicenseExceptionType.ReevaluationExpired))
				text = LicenseUI.Default.GetMessage(this.license, Message.UpgradeExpired);
			else if (exceptionType == LicenseAdornerPopup.KnownLicenseExceptionType.UnlicensedAssembly)
				text = LicenseUI.Default.GetMessage(this.license, Message.UnlicensedAssembly);

			FormattedText formattedText = 
				new FormattedText(
					text, 
				    System.Globalization.CultureInfo.CurrentCulture, 
					this.FlowDirection,
					new Typeface(SystemFonts.MenuFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), 
					12,
					Brushes.Black
				); 
			this.adornerRect = new Rect(0, 0, formattedText.Width + 13, formattedText.Height + 2);
			drawingContext.DrawRectangle(new SolidColorBrush(this.IsMouseOver ? Color.FromArgb(240, 255, 255, 255) : Color.FromArgb(150, 255, 255, 255)), new Pen(Brushes.Red, 1), this.adornerRect);
			drawingContext.DrawText(formattedText, new Point(3, 1));
			drawingContext.DrawGeometry(Brushes.Black, null, new PathGeometry(new PathFigure[] {
				new PathFigure(
					new Point(this.adornerRect.Right - 9, this.adornerRect.Top + (this.adornerRect.Height - 3) / 2),
					new PathSegment[] {
						new LineSegment(new Point(this.adornerRect.Right - 3, this.adornerRect.Top + (this.adornerRect.Height - 3) / 2), false),
						new LineSegment(new Point(this.adornerRect.Right - 6, this.adornerRect.Top + (this.adornerRect.Height - 3) / 2 + 3), false)
					},
					true
				)
			}));
		}

		/// <summary>
		/// Invoked when an unhandled <see cref="E:IsMouseDirectlyOverChanged"/> event reaches an element in its route that is derived from the class.
		/// </summary>
		/// <param name="e">The <see cref="T:DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		protected override void OnIsMouseDirectlyOverChanged(DependencyPropertyChangedEventArgs e) {
			base.OnIsMouseDirectlyOverChanged(e);
			this.InvalidateVisual();
		}

		/// <summary>
		/// Called before the <see cref="E:MouseUp"/> event occurs.
		/// </summary>
		/// <param name="e">The <see cref="T:MouseButtonEventArgs"/> instance containing the event data.</param>
		protected override void OnMouseUp(MouseButtonEventArgs e) {
			base.OnMouseUp(e);
			Popup popup = new Popup() {
				PlacementTarget = this.AdornedElement,
				PlacementRectangle = this.adornerRect,
				Placement = PlacementMode.Bottom,
				StaysOpen = false,
				Child = new LicenseAdornerPopup(this.license)
			};
			popup.IsOpen = true;
		}

	}

}
