/// <summary>
/// Plain data holders for tank setup: gun, machine-gun and tank descriptions keep their values as
/// untyped object fields, TankCurrencyIdeas keeps three float limits, and InitTank groups one of
/// each so they can be passed together.
/// </summary>
public class GunDescription
{
    public object fireRate;
    public object damage;
    public object expRadius;
}

public class MachineGunDescription
{
    public object fireRate;
    public object damage;
}

public class TankDescription
{
    public object maxHealth;
    public object script;
    public object speed;
    public object speedYawMax;
    public object speedYaw;
    public object accelerationYaw;
}

public class TankCurrencyIdeas
{
    public float MaxAxisIdeas;
    public float MaxHardIdeas;
    public float MaxSoftIdeas;
}

public class InitTank
{
    public TankDescription _tank;
    public GunDescription _gun;
    public MachineGunDescription _machineGun;
    public TankCurrencyIdeas _tankIdeas;
}
