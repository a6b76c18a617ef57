using UnityEngine;

// This frame's input, set by the host or a test: move (x right, y forward) and a jump request.
public class InputReader {
    public Vector2 move;
    public bool jump;
}
