using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Geometry of the zero-filled placeholder disk (ReadFileBlock reads zeros).
	/// </summary>
	internal class ContextHolder
	{
		public DiskGeometry2 Context;
	}
}
