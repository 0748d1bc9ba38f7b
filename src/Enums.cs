// The tile kinds under the names DiamondOnPath uses: a solid tile is the ordinary brick.
public static class Enums {
    public static class TileBehaviour {
        public const Brick.BehaviourType solid = Brick.BehaviourType.normal;
    }
}
