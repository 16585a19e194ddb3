namespace RENNOVIA {
	public class Kernel {
		/// <summary>
		/// Whether control points are world positions or local to the computer's transform
		/// </summary>
		public enum Space { World, Local };
	}
}
