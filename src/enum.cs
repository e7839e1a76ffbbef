using UnityEngine;

/// <summary>
/// Enums used for various classes in the project.
/// </summary>

public enum TrackCollectibles{
	Boost,
	EMP,
	Slw,
	Portal,
	Jump,
	Shield,
	Mine,
	Rver,
	Frio,
	Multi,
	Bump,
	Platforms
}

/// <summary>
/// Mine and EMP are placed by WeaponManager; every other value is fired as a bullet.
/// </summary>
public enum Weapons{
	Slw,
	Mine,
	Rver,
	Frio,
	EMP
}

public enum Ships
{
	Nostro,
	Cammo,
	Kica,
	Ginno
}

public enum ShipColors
{
	Red,
	Orange,
	Yellow,
	Blue,
	Green,
	Turquoise,
	Purple,
	Pink
}
public enum GameModes
{
	Race
}

public enum AvoidableType
{
	None,
	EMP,
	Mines,
	Switch,
	Decelerate,
	Bumper
}

/// <summary>
/// WaypointCreator handles every value but Cross, ThinCross and QuarterTrack.
/// </summary>
public enum TrackType{
	Corner,
	ThinCorner,
	
	Straight,
	ThinStraight,
	
	Cross,
	ThinCross,
	
	Diagonal,
	ThinDiagonal,
	
	DiagonalStraight,
	ThinDiagonalStraight,
	
	Funnel,
	ThinFunnel,
	
	Y,
	
	TJunction,
	ThinTJunction,
	
	Open,
	
	HalfTrack,
	QuarterTrack
}

public enum OnTrackAssets
{
	Billboard,
	DirectionArrow,
	DropArrows,
	LightTrack,
	LightTrackProjector
}

public enum SpecialObjectsType
{
	Portal,
	Jump
}

public enum Direction
{
	None,
	Up,
	Down,
	Left,
	Right,
	UpLeft,
	UpRight,
	DownLeft,
	DownRight
}
public enum TriggerEvent
{
    None,
    Start,
    Stop,
    Reset,
    Pause,
    Resume,
    OnEnable,
    OnDisable,
    Update,
    FixedUpdate,
    OnLoop,
    OnComplete
}

public enum EasingType
{
	None,
	Lerp,
	Quadratic,
	Cubic,
	Quartic,
	Quintic,
	Sinusoidal,
	Exponentional,
	Circular,
	Bounce,
	Elastic
}

public enum EasingDirection
{
	None,
	In,
	Out,
	InOut	
}

/// <summary>
/// Type of animations that can be done to a Sprite
/// </summary>
public enum CustomAnimType
{
	None,
	Fade,
	FlashImages,
	Flicker,
	Move,
	Oscilate,
	Rotate,
	Scale,
	FlickerOther
}

/// <summary>
/// How the animation should loop
/// </summary>
public enum LoopType
{
    Once,
    Reset,
    Bounce,
    ResetIgnore,
    BounceIgnore
}

/// <summary>
/// Various types of animations that can be done on UIElements
/// </summary>
public enum MenuAnimationType
{
	VerticalMovement,
	HorizontalMovement,
	VerticalMovementWithFade,
	HorizontalMovementWithFade,
	FineFlicker,
	Fade,
	ContinuousFlicker
}
