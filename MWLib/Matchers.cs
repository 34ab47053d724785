using System;
using System.Text.RegularExpressions;

namespace MWLib
{
		/// <summary>
		/// Predicate for List&lt;string&gt;.FindIndex: the line contains the text.
		/// </summary>
		public class stringMatcher
		{
				private readonly string _text;

				public stringMatcher(string text)
				{
						_text = text;
				}

				public bool Match(string line)
				{
						return line != null && line.Contains(_text);
				}
		}

		/// <summary>
		/// Predicate for List&lt;string&gt;.FindIndex: the line matches the regular expression.
		/// </summary>
		public class regexMatcher
		{
				private readonly Regex _regex;

				public regexMatcher(string pattern)
				{
						_regex = new Regex(pattern);
				}

				public bool Match(string line)
				{
						return line != null && _regex.IsMatch(line);
				}
		}
}
