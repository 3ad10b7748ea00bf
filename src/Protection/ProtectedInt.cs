using System;

namespace Protection
{
	/// <summary>
	/// An int kept masked in memory with a key of its own; reads and writes go through the implicit conversions.
	/// </summary>
	[Serializable]
	public struct ProtectedInt
	{
		private static readonly Random keys = new Random();

		private int key;
		private int masked;

		private ProtectedInt(int value)
		{
			key = keys.Next(int.MinValue, int.MaxValue);
			masked = value ^ key;
		}

		private int Value
		{
			get { return masked ^ key; }
		}

		public static implicit operator int(ProtectedInt p)
		{
			return p.Value;
		}

		public static implicit operator ProtectedInt(int value)
		{
			return new ProtectedInt(value);
		}

		public static ProtectedInt operator ++(ProtectedInt p)
		{
			return new ProtectedInt(p.Value + 1);
		}

		public override string ToString()
		{
			return Value.ToString();
		}
	}
}
