using System;

/// <summary>
/// The tutorial's analytics points in the order the player meets them. A point's event carries
/// its place in that order, so the steps sort as the funnel runs.
/// </summary>
public static class TutorialSteps
{
	private static readonly string[] _points =
	{
		"Tap_to_Stand_Up",
		"Tap_to_zoom_in",
		"Tap_to_Fire",
		"Equip_the_Bazooka",
		"Fire_the_Bazooka",
		"Smash_the_Cannon",
		"First_Mission_Completed",
		"Leave_First_Victory",
		"Leave_LevelUp_popup",
		"Buy_Machine_Gun",
		"Go_on_mission_map",
		"Choose_campaign",
		"Choose_the_mission",
		"Take_the_Machine_Gun",
		"Switch_to_Stationary_Gun",
		"Jumping_to_Dodge",
		"More_Enemies_to_Left",
		"Second_Mission_Completed",
		"Leave_Second_Victory",
		"Ending_Tutorial",
		"New_campaign_unlock_NN",
		"Enter_the_store_NN",
		"Press_Button_GetFree_NN",
		"Choose_Next_Mission_NN",
		"Next_Mission_Completed_NN"
	};

	/// <summary>
	/// "Tap_to_Fire" gives "03_Tap_to_Fire"; a point not in the list is returned as it is.
	/// </summary>
	public static string GetEventForPoint(string point)
	{
		int index = Array.IndexOf(_points, point);
		return index < 0 ? point : string.Format("{0:D2}_{1}", index + 1, point);
	}
}
