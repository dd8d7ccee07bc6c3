/// <summary>
/// Shared enumerations; Video matches Language against the settings language, and PhysicsEffect
/// passes InterpolationType to Interpolation.GetValue.
/// </summary>
public enum Language {

	English,
	Spanish,
}


public enum DynamicObjectGoingToStyle {
	
	StartToEndLinear,
	StartToEndWithAcceleration,
	StartToEndWithDeceleration,
	
	AllStart,
	AllEnd,
}


public enum FollowerType {
	None,
	Player,
}


public enum DynamicObjectState {
	Idle,
	InCircuit,
}


public enum InterpolationType {
	Linear,
	Decceleration,
	Acceleration,
}
