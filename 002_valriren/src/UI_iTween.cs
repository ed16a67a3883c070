/*
 * An iTween subclass with NeedSync off; HashX builds an iTween hash and adds a classtype entry set
 * to UI_iTween.
 */
using UnityEngine;
using System.Collections;

public class UI_iTween : iTween
{
	private UI_iTween(){
		NeedSync = false;
	}

	public static Hashtable HashX(params object[] args){
		Hashtable ht = iTween.Hash(args);
		ht["classtype"] = typeof(UI_iTween);
		return ht;
	}
}
