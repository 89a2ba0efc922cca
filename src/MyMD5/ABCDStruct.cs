/*
 * Holds four 32-bit unsigned words as one mutable value type.
 */
using System.Security.Cryptography;

namespace MyMD5
{
	internal struct ABCDStruct
	{
		public uint A;
		public uint B;
		public uint C;
		public uint D;
	}
}
