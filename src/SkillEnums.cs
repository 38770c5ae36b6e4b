/// <summary>
/// 技能五行，与 Role.lingGen 的字相同；无 为 0。
/// </summary>
public enum SkillElement
{
    无,
    水,
    火,
    土,
    风,
    雷
}

public enum SkillTypes
{
    物理,
    回复,
    被动,
    无
}

public enum SkillTarget
{
    敌方,
    自身
}

public enum OperatorStr
{
    加,
    乘
}
