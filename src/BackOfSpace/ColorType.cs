namespace BackOfSpace {
    /// <summary>
    /// The ink of a colour word; StroopText holds the same colours in the same order.
    /// </summary>
    public enum ColorType {
        Red,
        Green,
        Blue,
        Yellow,
        Purple,
        Cyan,
        Orange,
        Pink,
        White,
        Brown,
        Gray
    }
}
