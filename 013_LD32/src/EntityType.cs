/*
 * Numbers each entity kind from Unknown at 0 to Queen at 29. Doors and switches come as F1 to F5,
 * hats and guests as A to D, and fabs as None or A to D.
 */
namespace LD32
{
	public enum EntityType
	{
		Unknown = 0,
		Player = 1,
		Key = 2,
		DoorF1 = 3,
		DoorF2 = 4,
		DoorF3 = 5,
		DoorF4 = 6,
		DoorF5 = 7,
		HatA = 8,
		HatB = 9,
		HatC = 10,
		HatD = 11,
		GuestA = 12,
		GuestB = 13,
		GuestC = 14,
		GuestD = 15,
		SwitchF1 = 16,
		SwitchF2 = 17,
		SwitchF3 = 18,
		SwitchF4 = 19,
		SwitchF5 = 20,
		FabNone = 21,
		FabA = 22,
		FabB = 23,
		FabC = 24,
		FabD = 25,
		Guard = 26,
		JailedFab = 27,
		King = 28,
		Queen = 29,
	}
}
