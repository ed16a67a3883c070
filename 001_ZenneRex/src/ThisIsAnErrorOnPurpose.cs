/*
 * Declares an empty public class with no fields, methods or base type.
 */
using UnityEngine;


public class ThisIsAnErrorOnPurpose
{

}
