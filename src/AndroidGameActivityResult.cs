/*
 * Holds one GP_GamesActivityResultCodes value as a plain data carrier.
 */
using UnityEngine;

public class AndroidGameActivityResult
{
	public GP_GamesActivityResultCodes code;
}
