/*
 * Closes the detail info window; if none exists, Instance() creates one first.
 */
using UnityEngine;

public class MyDetailInfoClose : MonoBehaviour
{
	public void Close()
	{
		MyDetailInfoCtrl.Instance().Close();
	}
}
