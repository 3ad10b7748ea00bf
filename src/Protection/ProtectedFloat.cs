using System;

namespace Protection
{
	/// <summary>
	/// A float kept masked in memory (its bits XORed with a key of its own); reads and writes go through the implicit
	/// conversions.
	/// </summary>
	[Serializable]
	public struct ProtectedFloat
	{
		private static readonly Random keys = new Random();

		private int key;
		private int masked;

		private ProtectedFloat(float value)
		{
			key = keys.Next(int.MinValue, int.MaxValue);
			masked = BitConverter.SingleToInt32Bits(value) ^ key;
		}

		private float Value
		{
			get { return BitConverter.Int32BitsToSingle(masked ^ key); }
		}

		public static implicit operator float(ProtectedFloat p)
		{
			return p.Value;
		}

		public static implicit operator ProtectedFloat(float value)
		{
			return new ProtectedFloat(value);
		}

		public override string ToString()
		{
			return Value.ToString();
		}
	}
}
