/*
 * Enumerations for an activity's answer-judging rule and an answer-panel orientation.
 */
namespace MultipleChoice
{
    public enum ActivityRules
    {
        MajorityRules = 0,
        AllMustAgree = 1,
    }

    public enum AnswerPanelOrientation
    {
        Bottom = 0,
        Left = 1,
        Right = 2,
        Top = 3,
    }
}
