namespace Buffers
{
	/// <summary>
	/// A handle to one 32-bit word: either a field inside a record (set by ReadRegister) or, after
	/// SetValue on an empty handle, a word of its own.
	/// </summary>
	internal struct RegisterWord
	{
		public UIntPointer Field;

		public static UIntPointer GetRegister(RegisterWord register) { UIntPointer field = register.Field; return field; }
		public static uint GetValue(RegisterWord register) { uint value = register.Field[0]; return value; }
		public static void SetValue(ref RegisterWord register, uint value)
		{
			if (UIntPointer.AreEqual(register.Field, null))
			{
				register.Field = new UIntPointer(1u);
			}
			register.Field[0] = value;
		}
	}
}
