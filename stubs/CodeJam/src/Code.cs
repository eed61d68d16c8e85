// Stand-in for the CodeJam library's Code class: only the argument, state and bug checks this project calls.
using System;
using JetBrains.Annotations;

namespace CodeJam
{
	public static class Code
	{
		[AssertionMethod]
		public static void NotNull<T>([CanBeNull, NoEnumeration] T arg, [InvokerParameterName] string argName) where T : class
		{
			if (arg == null)
				throw new ArgumentNullException(argName);
		}

		[AssertionMethod]
		public static void NotNullNorEmpty([CanBeNull] string arg, [InvokerParameterName] string argName)
		{
			if (arg == null)
				throw new ArgumentNullException(argName);
			if (arg.Length == 0)
				throw new ArgumentException("String should be neither null nor empty.", argName);
		}

		[AssertionMethod]
		public static void AssertArgument(bool condition, [InvokerParameterName] string argName, [NotNull] string message)
		{
			if (!condition)
				throw new ArgumentException(message, argName);
		}

		[AssertionMethod, StringFormatMethod("messageFormat")]
		public static void AssertArgument(bool condition, [InvokerParameterName] string argName, [NotNull] string messageFormat, params object[] args)
		{
			if (!condition)
				throw new ArgumentException(string.Format(messageFormat, args), argName);
		}

		[AssertionMethod]
		public static void AssertState(bool condition, [NotNull] string message)
		{
			if (!condition)
				throw new InvalidOperationException(message);
		}

		[AssertionMethod, StringFormatMethod("messageFormat")]
		public static void BugIf(bool condition, [NotNull] string messageFormat, params object[] args)
		{
			if (condition)
				throw new InvalidOperationException("BUG: " + (args.Length == 0 ? messageFormat : string.Format(messageFormat, args)));
		}

		[AssertionMethod]
		public static void ValidIndex(int index, [InvokerParameterName] string argName, int length)
		{
			if (index < 0 || index >= length)
				throw new ArgumentOutOfRangeException(argName, index, $"The value of '{argName}' ({index}) should be between 0 and {length - 1}.");
		}
	}
}
