namespace BackOfSpace {
    /// <summary>
    /// The word of a colour word; ColorType holds the same colours in the same order.
    /// </summary>
    public enum StroopText {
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
