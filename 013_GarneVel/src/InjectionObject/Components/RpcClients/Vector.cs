namespace GarneVel.InjectionObject.Components.RpcClients
{
    /// <summary>
    /// Four values that serialize as {"X":..,"Y":..,"Z":..,"W":..} (a version's four parts).
    /// </summary>
    public class Vector<T1, T2, T3, T4>
    {
        public Vector(T1 x, T2 y, T3 z, T4 w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public T1 X { get; }

        public T2 Y { get; }

        public T3 Z { get; }

        public T4 W { get; }
    }
}
