/*
 * Holds one snapshot of controller state: two analog sticks, face buttons, d-pad, shoulder
 * buttons, analog triggers and pause. Copy returns a member-wise duplicate, and because every
 * field is a value type the copy shares no state with the original.
 */
using UnityEngine;

public class ControllerPacket
{

	//Analog
	public float leftStickX = 0;
	public float leftStickY = 0;

	public float rightStickX = 0;
	public float rightStickY = 0;

	public bool leftAsDown, rightAsDown;

	//Analog + Digital
	public bool butX = false;
	public bool butY = false;
	public bool butA = false;
	public bool butB = false;

	//Digital
	public bool up = false;
	public bool down = false;
	public bool left = false;
	public bool right = false;

	//Analog
	public bool leftTop = false;
	public float leftTrigger = 0;//leftBottom

	//Analog
	public bool rightTop = false;
	public float rightTrigger = 0;//rightBottom

	//Digital
	public bool pause = false;

    public ControllerPacket()
    {
    }

	public ControllerPacket Copy()
	{
		return (ControllerPacket)MemberwiseClone();
	}
}
