namespace Provider
{
    /// <summary>
    /// Grouping key for DataManager: attendances of the same Child instance fall in one group.
    /// </summary>
    public class q<T>
    {
        public T Child { get; }

        public q(T child)
        {
            Child = child;
        }

        public override bool Equals(object obj) => obj is q<T> other && Equals(Child, other.Child);

        public override int GetHashCode() => Child == null ? 0 : Child.GetHashCode();
    }
}
