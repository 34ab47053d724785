/*
 * Maps 256 character slots to characters by type (OEM or Windows) and maps character values back
 * to slot and type, with the table itself supplied by derived classes. The public methods clamp
 * out-of-range input before calling the abstract lookups. One shared instance is reached through
 * Current, which creates a PIKeyCharsDefault on first read unless one was set.
 */
using System;

namespace MW3r.Tools
{
	public abstract class PIKeyChars
	{
		protected const int c_NumChars = 256;

		protected abstract char GetCharDerived(int charIndex, PIKeyCharTypes type);
		protected abstract PIKeyCharIndex GetCharIndexDerived(int charValue);

		public PIKeyChars()
		{
		}

		public static int NumChars { get { return c_NumChars; } }

		public char GetChar(int charIndex, PIKeyCharTypes type)
		{
			// Indices outside 0..255 read slot 0 rather than throwing, e.g. -1 or 300 both return
			// slot 0's character.
			if (charIndex < 0 || charIndex >= c_NumChars)
				charIndex = 0;

			return GetCharDerived(charIndex, type);
		}

		public char GetOEMChar(int charIndex)
		{ return GetChar(charIndex, PIKeyCharTypes.OEM); }

		public char GetWindowsChar(int charIndex)
		{ return GetChar(charIndex, PIKeyCharTypes.Windows); }

		public PIKeyCharIndex GetCharIndex(int charValue)
		{
			// Only negatives clamp to 0; values above 255 still pass unchanged to the derived
			// lookup.
			if (charValue < 0)
				charValue = 0;

			return GetCharIndexDerived(charValue);
		}

		private static PIKeyChars s_KeyChars = null;

		public static PIKeyChars Current
		{
			get
			{
				// Assigning null makes the next read create a fresh default.
				if (s_KeyChars == null)
					s_KeyChars = new PIKeyCharsDefault();

				return s_KeyChars;
			}

			set
			{ s_KeyChars = value; }
		}
	}

	public struct PIKeyCharIndex
	{
		private int m_CharIndex;
		private PIKeyCharTypes m_Type;

		public PIKeyCharIndex(int keyCharIndex, PIKeyCharTypes keyCharType)
		{
			m_CharIndex = keyCharIndex;
			m_Type = keyCharType;
		}

		public int CharIndex { get { return m_CharIndex; } set { m_CharIndex = value; } }
		public PIKeyCharTypes Type { get { return m_Type; } set { m_Type = value; } }
	}
}
