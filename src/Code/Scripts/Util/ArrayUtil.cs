/*
 * Array helpers that treat a null array as empty and reallocate through Array.Resize, so each
 * change reaches the caller through the ref parameter. Also index clamping for neighbour lookups,
 * a serializable array wrapper and a multicast delegate wrapper. The search helpers compare class
 * items by reference.
 */
using UnityEngine;

public static class ArrayUtil
{
  public static int clampIndex(int index, int max, bool looped)
  {
    if (looped)
      return (index > max || index < 0) ? ((index > max) ? 0 : max) : index;

    return Mathf.Clamp(index, 0, max);
  }

  public static int clampLength(int index, int max)
  {
    // Here max is a length. Example with length 3: 3 becomes 2 and -1 becomes 0.
    return (index >= max || index < 0) ? ((index >= max) ? max - 1 : 0) : index;
  }

  public static void Get2ItemsAtIndex<T>(
    ref T[] array, 
    int index,
    out T t_1,
    out T t_2,
    bool looped = false)
    where T : struct
  {
    int max = array.Length - 1;

    int actual_i_1 = clampIndex(index, max, looped);
    // Example with length 4 and index 3: non-looped gives items 3 and 3, looped gives 3 and 0.
    int actual_i_2 = clampIndex(actual_i_1 + 1, max, looped);

    t_1 = array[actual_i_1];
    t_2 = array[actual_i_2];
  }

  public static void Get4ItemsAtIndex<T>(
     ref T[] array,
     int index,
     out T t_0,
     out T t_1,
     out T t_2,
     out T t_3,
     bool looped)
     where T : Object
  {
    int max = array.Length - 1;

    // Fetches index-1 through index+2, the four points a cubic such as getHermitePoint needs.
    // Example with length 5 and index 0, non-looped: 0, 0, 1, 2.
    int actual_i_0 = clampIndex(index - 1, max, looped);
    int actual_i_1 = clampIndex(index, max, looped);
    int actual_i_2 = clampIndex(actual_i_1 + 1, max, looped);
    int actual_i_3 = clampIndex(actual_i_2 + 1, max, looped);

    t_0 = array[actual_i_0];
    t_1 = array[actual_i_1];
    t_2 = array[actual_i_2];
    t_3 = array[actual_i_3];
  }

  public static void Get4ItemsAtIndexClass<T>(
    ref T[] array,
    int index,
    out T t_0,
    out T t_1,
    out T t_2,
    out T t_3,
    bool looped)
    where T : class
  {
    int max = array.Length - 1;

    int actual_i_0 = clampIndex(index - 1, max, looped);
    int actual_i_1 = clampIndex(index, max, looped);
    int actual_i_2 = clampIndex(actual_i_1 + 1, max, looped);
    int actual_i_3 = clampIndex(actual_i_2 + 1, max, looped);

    t_0 = array[actual_i_0];
    t_1 = array[actual_i_1];
    t_2 = array[actual_i_2];
    t_3 = array[actual_i_3];
  }

  public static bool ArrayContains<T>(T[] array, T contains_value) where T : class
  {
    // The array must not be null, since reading Length on null throws.
    for (int i = 0; i < array.Length; ++i)
    {
      if (contains_value == array[i])
      {
        return true;
      }
    }

    return false;
  }

  public static bool ArrayAdd<T>(ref T[] array, T add_value, bool check_duplicates = true) where T : class
  {
    if (array == null)
    {
      array = new T[1];
      array[0] = add_value;
      return true;
    }
    else if (check_duplicates && ArrayContains(array, add_value))
    {
      return false;
    }

    // Resize allocates a new array, so the caller's variable receives it through ref.
    System.Array.Resize(ref array, array.Length + 1);

    array[array.Length - 1] = add_value;

    return true;
  }

  public static int ArrayIndex<T>(T[] array, T contains_value) where T : class
  {
    for (int i = 0; i < array.Length; ++i)
    {
      if (contains_value == array[i])
      {
        return i;
      }
    }

    return -1;
  }

  public static int IntArrayIndex(int[] array, int contains_value)
  {
    for (int i = 0; i < array.Length; ++i)
    {
      if (contains_value == array[i])
      {
        return i;
      }
    }

    return -1;
  }

  public static void ArrayInsert<T>(ref T[] array, T insert, int index, bool check_duplicates = true, bool resize_array = true) where T : class
  {
    if (check_duplicates && array != null && ArrayContains(array, insert))
    {
      return;
    }
    else if(array == null)
    {
      // A null array becomes a one-element array whatever index was asked for.
      ArrayAdd(ref array, insert, false);
      return;
    }

    if(resize_array)
      System.Array.Resize(ref array, array.Length + 1);

    // Shifts items up from the end to open the slot. With resize_array false the last item is
    // dropped.
    for (int i = array.Length - 1; i > index; --i)
    {
      array[i] = array[i - 1];
    }

    array[index] = insert;
  }

  public static void ArrayRemove<T>(ref T[] array, T item, bool resize_array = true) where T : Object
  {

    int index = array == null ? -1 : ArrayIndex(array, item);

    if(index >= 0)
      ArrayRemove(ref array, index, resize_array);
  }

  public static void ArrayRemove<T>(ref T[] array, int index, bool resize_array = true) where T : Object
  {
    for (int i = index; i < array.Length - 1; ++i)
    {
      array[i] = array[i + 1];
    }
    // Removing the only element leaves null rather than an empty array. Without resizing, the last
    // slot keeps its old value.
    if (resize_array && index == 0 && array.Length == 1)
    {
      array = null;
    }
    else if(resize_array)
      System.Array.Resize(ref array, array.Length - 1);
  }

  public static bool CompareValues<T>(T[] a, T[] b) where T : Object
  {
    if (a == null && b == null)
    {
      return true;
    }
    else if (a == null || b == null || a.Length != b.Length)
    {
      return false;
    }

    // Element-wise and order-sensitive, so the same items in another order compare unequal.
    for(int i = 0 ; i < a.Length; ++i)
    {
      if (a[i] != b[i])
      {
        return false;
      }
    }

    return true;
  }

  public static void Swap<T>(ref T[] array, T a, T b) where T : class
  {
    int index_a = ArrayIndex(array, a);
    int index_b = ArrayIndex(array, b);

    if (index_a < 0 || index_b < 0)
    {
      return;
    }

    Swap(ref array, index_a, index_b);
  }

  public static void Swap<T>(ref T[] array, int index_a, int index_b) where T : class
  {
    T tmp = array[index_a];
    array[index_a] = array[index_b];
    array[index_b] = tmp;
  }

  public static void SetSize<T>(ref T[] array, int size)
  {
    // Size 0 yields null. Otherwise existing leading elements are kept and any new slots hold
    // defaults.
    if(size == 0)
    {
      array = null;
      return;
    }

    if (array == null)
    {
      array = new T[size];
      return;
    }

    System.Array.Resize(ref array, size);


  }
}

[System.Serializable]
public class EntryArray<T> where T : class
{
  public T[] Items_;

  public int Length
  {
    get { return Items_ == null ? 0 : Items_.Length; }
  }

  public T at(int index)
  {
    // No bounds or null check: Items_ must hold index.
    return Items_[index];
  }
}

public class DelegateWrap<DelegateType> where DelegateType : class
{
  public delegate void GenericDelegate(DelegateType input);
  private GenericDelegate delegate_;

  public void addDelegate(GenericDelegate add_delegate)
  {
    delegate_ += add_delegate;
  }

  public void removeDelegate(GenericDelegate remove_delegate)
  {
    delegate_ -= remove_delegate;
  }

  public void clearDelegates()
  {
    delegate_ = null;
  }

  public void Invoke(DelegateType input)
  {
    // Calling with no handlers registered is a no-op.
    if (delegate_ != null)
    {
      delegate_(input);
    }
  }
}
