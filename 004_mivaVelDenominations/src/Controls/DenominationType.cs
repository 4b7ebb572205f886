/*
 * Ten distinct denomination values, Australia through Block, numbered 0 to 9, plus alias names
 * that reuse those numbers. For example USD, UnitedStatesDollars and US compare equal, and Pennies
 * equals Canada.
 */
namespace mivaVel.Denominations.Controls
{
    public enum DenominationType
    {
        Australia,
        China,
        Russia,
        Brazil,
        Mexico,
        Canada,
        Europe,
        US,
        UK,
        Block,
        ArgentinianPesos = Mexico,
        ChineseYuan = China,
        AustralianDollars = Australia,
        BrazilianReal = Brazil,
        CanadianDollars = Canada,
        UnitedStatesDollars = US,
        Euro = Europe,
        UnitedKingdomPounds = UK,
        RussianRubles = Russia,
        Integer = Block,
        Pennies = Canada,
        USD = US,
        EUR = Europe,
        GBP = UK,
        BRL = Brazil,
        RUB = Russia,
        AUD = Australia,
        MXN = Mexico,
        CNY = China,
    }
}
