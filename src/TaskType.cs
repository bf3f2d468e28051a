/// <summary>
/// Level goal kinds. The names are the keys of the "tasks" object in the level files.
/// </summary>
public enum TaskType
{
    none,
    red,
    green,
    blue,
    yellow,
    purple,
    orange,
    white,
    anyColor,
    package,
    star,
    boot,
    bottle,
    wheel,
    anchor,
    jar,
    turtle,
    crab,
    eel,
    eel_royal,
    bossSpecial,
    seaweed,
    lifebuoy_red,
    lifebuoy_blue,
    seahorse,
    petard_red,
    petard_green,
    petard_blue,
    petard_yellow,
    petard_purple,
    petard_orange,
    petard_white
}
