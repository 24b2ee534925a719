/*
 * Declares a class whose only member is an empty constructor.
 */
using UnityEngine;
using Muneris;


public class MunerisLogCallback
{
	
	public MunerisLogCallback ()
	{
	}
}
