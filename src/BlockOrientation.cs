/*
 * Names the axis a block slides on; movement code branches on it.
 */
using UnityEngine;

public class BlockOrientation {
    public enum Orientation {
        Vertical,
        Horizontal
    }
}
