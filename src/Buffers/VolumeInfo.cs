/*
 * Groups two StringBuffers with source and target BufferPointers that getters create on demand.
 */
using System;

namespace Buffers;

internal struct VolumeInfo
{
	public StringBuffer ReadHandle;

	public StringBuffer WriteHandle;

	public BufferPointer SourceBuffer;

	public BufferPointer TargetBuffer;

	/// <summary>
	/// Stores the new BufferPointer(260u) in this instance's field, so on a struct copy it is lost.
	/// </summary>
	public BufferPointer SourcePath
	{
		get
		{
			if (BufferPointer.AreEqual((ValueType)SourceBuffer, (ValueType)null))
			{
				SourceBuffer = new BufferPointer(260u);
			}
			return SourceBuffer;
		}
	}

	public BufferPointer TargetPath
	{
		get
		{
			if (BufferPointer.AreEqual((ValueType)TargetBuffer, (ValueType)null))
			{
				TargetBuffer = new BufferPointer(260u);
			}
			return TargetBuffer;
		}
	}
}
