/*
 * Defines an ApplicationException subclass whose three constructors forward an optional message
 * and inner exception to the base.
 */
using System;

namespace ZenneRex.Net.Tcp
{
	public class TcpException : ApplicationException{
		public TcpException(){
		}
		public TcpException(String message) : base (message){
		}
		public TcpException(String message,Exception e) : base(message,e){
		}
	}
}
