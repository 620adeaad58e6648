/*
 * Holds a BufferPointer and Length; Name replaces a null-equal Buffer with BufferPointer(260u)
 * first.
 */
using System;

namespace Buffers;

internal struct FileEntry2
{
	public BufferPointer Buffer;

	public uint Length;

	public BufferPointer Name
	{
		get
		{
			if (BufferPointer.AreEqual((ValueType)Buffer, (ValueType)null))
			{
				Buffer = new BufferPointer(260u);
			}
			return Buffer;
		}
	}
}
