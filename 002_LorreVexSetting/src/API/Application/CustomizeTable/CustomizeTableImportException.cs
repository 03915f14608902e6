/*
 * Exception raised by Import when a row names an unknown element type or property, carrying a
 * message and optionally an inner exception.
 */
using LorreVex.Setting.Domain.DraftAggregate;
using System;

namespace LorreVex.Setting.API.Application.CustomizeTable;
/// <summary>
/// 独自の例外クラス
/// </summary>
public class CustomizeTableImportException : Exception
{
	public CustomizeTableImportException() { }

	public CustomizeTableImportException(string message) : base(message) { }

	public CustomizeTableImportException(string message, Exception innerException)
		: base(message, innerException) { }
}
