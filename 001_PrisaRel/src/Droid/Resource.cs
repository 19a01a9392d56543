#pragma warning disable 1591

namespace PrisaRel.Droid {
	
	
	/// <summary>
	/// Clase contenedora para todo el contenido de res.
	///  Las referencias de recursos aceptadas por su aplicación incluyen:
	///           Drawables: Drawable.item
	///        Layouts: Layout.item
	///        Strings: String.item
	///        Styles: Style.item
	///        XML: Xml.item
	/// </summary>
	public partial class Resource {
		
		/// <summary>
		/// Clase contenedora para Style.
		///  Las referencias de recursos aceptadas por su aplicación incluyen:
		///           Drawables: Drawable.item
		///        Layouts: Layout.item
		///        Strings: String.item
		///        Styles: Style.item
		///        XML: Xml.item
		/// </summary>
		public partial class Style {
			
			/// <summary>
			/// Runs before the first use of any Style member, so the generated IDs are updated by
			/// the resource ID manager before the shared interface reads them at runtime.
			/// </summary>
			static Style() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// Private so that Style only serves as a holder of static resource IDs.
			/// </summary>
			private Style() {
			}
		}
	}
}
