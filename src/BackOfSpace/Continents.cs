/*
 * Names six continents as enum values, Africa first at zero.
 */
namespace BackOfSpace {
    public enum Continents {
        Africa,
        Asia,
        Europe,
        NorthAmerica,
        SouthAmerica,
        Oceania
    }
}
