/*
 * Overlays an int and a float at offset 0, so the bits written as one type can be read back as the
 * other.
 */
using System.Runtime.InteropServices;

namespace org.gartenix.asndt.renravex.type {

	[StructLayout (LayoutKind.Explicit)]
	struct Int32SingleUnion {

		[FieldOffset (0)]
		readonly int i;

		[FieldOffset (0)]
		readonly float f;

		internal Int32SingleUnion (int i) {
			// Both fields must be assigned in a struct constructor. The second assignment then
			// overwrites the shared bytes.
			this.f = 0f;
			this.i = i;
		}

		internal Int32SingleUnion (float f) {
			this.i = 0;
			this.f = f;
		}

		internal int AsInt32 {
			get { return i; }
		}

		internal float AsSingle {
			get { return f; }
		}
	}
}
