/*
 * Defines a custom exception type, derived from ApplicationException, carrying an optional message
 * and inner cause.
 */
using UnityEngine;
using valriren;

namespace valriren {
	public class LevelSettlementException : System.ApplicationException {

		public LevelSettlementException() { }
		public LevelSettlementException( string msg ) : base( msg ) { }
		/// <summary>
		/// Passes the causing exception to the base class, which exposes it as InnerException.
		/// </summary>
		public LevelSettlementException( string msg, System.Exception e ) : base( msg, e ) { }
	}

}
