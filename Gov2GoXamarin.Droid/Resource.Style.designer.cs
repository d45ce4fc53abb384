#pragma warning disable 1591

namespace Gov2GoXamarin.Droid {
	
	
	/// <summary>
	///  Resource aggregation class. This is auto-generated based on your resources and is used to reference
	/// them in your Android code.
	/// </summary>
	public partial class Resource {
		
		public partial class Style {
			
			static Style() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
	}
}
#pragma warning restore 1591
