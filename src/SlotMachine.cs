/*
 * Declares a SlotBase subclass that adds no members of its own.
 */
using UnityEngine;

public class SlotMachine : SlotBase 
{

}
