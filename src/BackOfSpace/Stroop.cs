namespace BackOfSpace {
    /// <summary>
    /// A colour word: the word shown and the ink it is shown in.
    /// </summary>
    public class Stroop {
        public ColorType color;
        public StroopText text;
    }
}
