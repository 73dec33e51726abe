// Stand-in for Il2CppInterop and the Il2CppSystem collections: on .NET there is no IL2CPP runtime,
// so a type is its own Il2Cpp type, a cast is a plain cast and the collections are the .NET ones.
using System;

namespace Il2CppInterop.Runtime
{
    public static class Il2CppType
    {
        public static Type Of<T>() => typeof(T);
    }
}

namespace Il2CppInterop.Runtime.Attributes
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class HideFromIl2CppAttribute : Attribute { }
}

namespace Il2CppInterop.Runtime.InteropTypes
{
    public class Il2CppObjectBase
    {
        public T? TryCast<T>() where T : Il2CppObjectBase => this as T;
    }
}

namespace Il2CppInterop.Runtime.InteropTypes.Arrays
{
    public class Il2CppReferenceArray<T>
    {
        private readonly T[] _items;

        public Il2CppReferenceArray(T[] items) => _items = items;

        public int Length => _items.Length;
        public T this[int index] => _items[index];
    }
}

namespace Il2CppSystem.Collections.Generic
{
    public class Dictionary<TKey, TValue> : System.Collections.Generic.Dictionary<TKey, TValue> where TKey : notnull { }

    public class List<T> : System.Collections.Generic.List<T> { }
}
