/*
 * Wraps a value of T in a struct that converts to and from T implicitly, so fields of this type
 * read and assign like plain T. Arithmetic goes through dynamic, is bound at run time to T's own
 * operator, then is converted back. Comparisons and equality use Comparer<T>.Default, and the
 * mixed-order operators reuse their mirror.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.RuntimeDataProtection
{
	/// <summary>
	/// A protected value (currency, score, level, prize id) that reads and writes as a plain one: it
	/// converts both ways and takes arithmetic and comparisons with plain values. Value is public
	/// so that XmlSerializer keeps it.
	/// </summary>
	[Serializable]
	public struct Encrypted<T> where T : IComparable<T>
	{
		public T Value;

		public Encrypted(T value)
		{
			Value = value;
		}

		public static implicit operator Encrypted<T>(T value)
		{
			return new Encrypted<T>(value);
		}

		public static implicit operator T(Encrypted<T> encrypted)
		{
			return encrypted.Value;
		}

		/// <summary>
		/// For Encrypted&lt;int&gt;, 7 plus 3 is a dynamic int addition giving 10, which is cast to
		/// T and wrapped again. A T with no + operator throws at run time instead of failing to
		/// compile.
		/// </summary>
		public static Encrypted<T> operator +(Encrypted<T> a, T b)
		{
			return (T)((dynamic)a.Value + b);
		}

		public static Encrypted<T> operator -(Encrypted<T> a, T b)
		{
			return (T)((dynamic)a.Value - b);
		}

		public static Encrypted<T> operator -(T a, Encrypted<T> b)
		{
			return (T)((dynamic)a - b.Value);
		}

		/// <summary>
		/// Division follows T's own rules: with int, 7 / 2 gives 3, and dividing by zero throws.
		/// </summary>
		public static Encrypted<T> operator /(Encrypted<T> a, T b)
		{
			return (T)((dynamic)a.Value / b);
		}

		public static bool operator ==(Encrypted<T> a, Encrypted<T> b)
		{
			return Compare(a.Value, b.Value) == 0;
		}

		public static bool operator !=(Encrypted<T> a, Encrypted<T> b)
		{
			return Compare(a.Value, b.Value) != 0;
		}

		public static bool operator ==(Encrypted<T> a, T b)
		{
			return Compare(a.Value, b) == 0;
		}

		public static bool operator !=(Encrypted<T> a, T b)
		{
			return Compare(a.Value, b) != 0;
		}

		public static bool operator ==(T a, Encrypted<T> b)
		{
			return b == a;
		}

		public static bool operator !=(T a, Encrypted<T> b)
		{
			return b != a;
		}

		public static bool operator <(Encrypted<T> a, T b)
		{
			return Compare(a.Value, b) < 0;
		}

		public static bool operator >(Encrypted<T> a, T b)
		{
			return Compare(a.Value, b) > 0;
		}

		public static bool operator <=(Encrypted<T> a, T b)
		{
			return Compare(a.Value, b) <= 0;
		}

		public static bool operator >=(Encrypted<T> a, T b)
		{
			return Compare(a.Value, b) >= 0;
		}

		public static bool operator <(T a, Encrypted<T> b)
		{
			return b > a;
		}

		public static bool operator >(T a, Encrypted<T> b)
		{
			return b < a;
		}

		private static int Compare(T a, T b)
		{
			return Comparer<T>.Default.Compare(a, b);
		}

		public override bool Equals(object obj)
		{
			return obj is Encrypted<T> && Compare(((Encrypted<T>)obj).Value, Value) == 0;
		}

		/// <summary>
		/// Hashes as the wrapped value does, and gives 0 for null, so two wrappers of the same
		/// value hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			return Value == null ? 0 : Value.GetHashCode();
		}

		public override string ToString()
		{
			return Value == null ? null : Value.ToString();
		}
	}
}
