using System;

public static class Actions
{
    // events the scripts fire and listen to; each starts empty so that firing with no listener is safe
    public static Action OnGameOver = delegate { };
    public static Action OnPowerEnd = delegate { };
    public static Action OnDoorChoose = delegate { };
    public static Action OnColliderEnter = delegate { };
    public static Action OnUnpause = delegate { };
    public static Action OnGravity = delegate { };
    public static Action OnGravityExit = delegate { };
    public static Action OnPickup = delegate { };
    public static Action OnPowerDebuff = delegate { };
}
