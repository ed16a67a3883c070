/*
 * Forwards Unity trigger messages and GridsTrigger enter, stay and exit messages to three public
 * callbacks, passing either argument as a Component.
 */
using System;
using UnityEngine;

public class TriggerEventDelegate : MonoBehaviour 
{
	private void OnTriggerEnter( Collider other )
	{
		OnTriggerEnterCallback( other );
	}
	
	private void OnTriggerStay( Collider other )
	{
		OnTriggerStayCallback( other );
	}
	
	private void OnTriggerExit( Collider other )
	{
		OnTriggerExitCallback( other );
	}
	
	private void OnTriggerEnterGT( GridsTrigger trigger )
	{
		OnTriggerEnterCallback( trigger );
	}
	
	private void OnTriggerStayGT( GridsTrigger trigger )
	{
		OnTriggerStayCallback( trigger );
	}
	
	private void OnTriggerExitGT( GridsTrigger trigger )
	{
		OnTriggerExitCallback( trigger );
	}

    /// <summary>
    /// Each callback starts as an empty lambda, so the handlers above can call it with no null
    /// check.
    /// </summary>
    public Action<Component> OnTriggerEnterCallback = (a) => { };
    public Action<Component> OnTriggerExitCallback = (a) => { };
    public Action<Component> OnTriggerStayCallback = (a) => { };
}
