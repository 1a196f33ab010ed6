/*
 * Attribute naming an animation or tag that an ability class uses, limited to movement types;
 * GetUsing returns every instance on a type, inherited ones included.
 */
using System;
using System.Linq;
using System.Collections.Generic;

[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
public class UsesAnimationAttribute : Attribute
{

    /// <summary>
    /// Values are bit flags combined with OR; All is -1, which sets every bit.
    /// </summary>
    public enum MoveType
    {
        Move = 1,
        Fly = 2,
        Swim = 4,
        MoveOrFly = Move | Fly,
        SwimOrMove = Swim | Move,
        FlyOrSwim = Fly | Swim,
        All = -1
    }

    public string animation;
    public string tag;
    public MoveType moveType;

    public UsesAnimationAttribute(string animation = "", string tag = "", MoveType moveType = MoveType.All)
    {
        this.animation = animation;
        this.tag = tag;
        this.moveType = moveType;
    }

    public static List<UsesAnimationAttribute> GetUsing(Type type)
    {
        // AllowMultiple is true, so one class can list several animations, and the list holds all
        // of them.
        return type.GetCustomAttributes(typeof(UsesAnimationAttribute), true).Cast<UsesAnimationAttribute>().ToList();
    }
}
