/*
 * With maps a value to a reference result, or to null. Return maps it to any result, with a
 * fallback. Example: order.With(o => o.Customer).Return(c => c.Name, "") gives "" when either is
 * null.
 */
using System;

namespace Mitevo.Common.Extensions
{
	/// <summary>
	/// Null-propagating chains: a.With(x => x.B).Return(x => x.C, fallback).
	/// </summary>
	public static class MaybeExtensions
	{
		public static TResult With<TInput, TResult>(this TInput o, Func<TInput, TResult> evaluator)
			where TInput : class
			where TResult : class
		{
			// The evaluator never runs on null, so it needs no null checks of its own.
			return o == null ? null : evaluator(o);
		}

		public static TResult Return<TInput, TResult>(this TInput o, Func<TInput, TResult> evaluator, TResult failureValue)
			where TInput : class
		{
			return o == null ? failureValue : evaluator(o);
		}
	}
}
