/*
 * Plain holder for one contact: name, phone, note, photo and AndroidAB* detail records.
 */
using UnityEngine;

public class AndroidContactInfo
{
	public string name;
	public string phone;
	public string note;
	public AndroidABEmail email;
	public AndroidABChat chat;
	public AndroidABAddress address;
	public AndroidABOrganization organization;
	public Texture2D photo;
}
