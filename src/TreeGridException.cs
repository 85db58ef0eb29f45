using System;
using System.Runtime.Serialization;

namespace BelneVel.KrcTreeGridLib
{
	/// <summary>
	/// Exception that is thrown by the treegrid.
	/// </summary>
	[Serializable()]
	public class TreeGridException: System.Exception
	{
		/// <summary>
		/// Creates an exception.
		/// </summary>
		public TreeGridException()
		{
		}
		/// <summary>
		/// Creates an exception.
		/// </summary>
		/// <param name="message">the message</param>
		public TreeGridException(string message): base(message)
		{
		}
		/// <summary>
		/// Creates an exception.
		/// </summary>
		/// <param name="message">the message</param>
		/// <param name="innerException">the inner exception</param>
		public TreeGridException(string message, Exception innerException): base(message, innerException)
		{
		}
		/// <summary>
		/// Creates an exception.
		/// 
		/// Part of the serializable interface.
		/// </summary>
		/// <param name="si">serialization information</param>
		/// <param name="sc">streaming context</param>
		protected TreeGridException(SerializationInfo si, StreamingContext sc) : base(si, sc)
		{
		}
	}
}
