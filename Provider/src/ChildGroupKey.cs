namespace Provider
{
    /// <summary>
    /// Grouping key for DataManager: attendances of the same Child instance fall in one group.
    /// </summary>
    public class ChildGroupKey<T>
    {
        public T Child { get; }

        public ChildGroupKey(T child)
        {
            Child = child;
        }

        public override bool Equals(object obj) => obj is ChildGroupKey<T> other && Equals(Child, other.Child);

        public override int GetHashCode() => Child == null ? 0 : Child.GetHashCode();
    }
}
