/// <summary>
/// Plain StatAbility with no behaviour of its own; EatAbility raises it while eating.
/// </summary>
[Prefix("Бар яда", null, PrefixAttribute.PrefixType.Show)]
[RequiredAbility(typeof(PoisonAttack))]
public class Venom : StatAbility
{

}
