// Stand-in for the car-physics asset: the RCC_* classes that the game's scripts touch. The
// Behaviours do nothing of their own; RCC_Settings only keeps the two steering flags.
using UnityEngine;

public class RCC_Camera : Behaviour { }
public class RCC_CameraOrbit : Behaviour { }
public class RCC_CarControllerV3 : Behaviour { }
public class RCC_AICarController : Behaviour { }

public class RCC_Settings
{
    public static RCC_Settings Instance { get; } = new RCC_Settings();

    public bool useSteeringWheelForSteering;
    public bool useAccelerometerForSteering;
}
