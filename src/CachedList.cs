/*
 * A List that can be locked so that Add and Remove calls are held back and applied later. While
 * locked, Add and Remove record items in the added and removed buffers instead of touching the
 * list. Lock applies any pending changes before locking, and Unlock applies them after unlocking.
 * Pending additions are applied before pending removals.
 */
using System.Collections;
using System.Collections.Generic;

public class CachedList<T>:List<T>
{
    private List<T> added;
    private List<T> removed;

    private bool locked;


    public CachedList() : base()
    {

    }

    /// <summary>
    /// Hides List.Add rather than overriding it, so a call made through a List&lt;T&gt; reference
    /// is never deferred.
    /// </summary>
    public new void Add(T item)
    {
        if (!locked)
        {
            base.Add(item);
        }
        else
        {
            if (added == null)
            {
                added = new List<T>();
            }

            added.Add(item);
        }
    }

    public new void Remove(T item)
    {
        if (!locked)
        {
            base.Remove(item);
        }
        else
        {
            if (removed == null)
            {
                removed = new List<T>();
            }

            removed.Add(item);
        }
    }
    
    public void Lock()
    {
        CommitChangesIfAny();
        locked = true;
    }

    public void Unlock()
    {
        locked = false;
        CommitChangesIfAny();
    }

    private void CommitChangesIfAny()
    {
        if (added != null && added.Count > 0)
        {
            LangUtils.AddCollection(this, added);
            added.Clear();
        }

        if (removed != null && removed.Count > 0)
        {
            for (int i = 0; i < removed.Count; i++)
            {
                // List.Remove drops only the first equal element and ignores absent items, so each
                // recorded call removes at most one element.
                base.Remove(removed[i]);
            }

            removed.Clear();
        }
    }

    /// <summary>
    /// Avoid name clashinds: http://stackoverflow.com/questions/1549570/how-to-overload-add-method-without-remove-warning-for-system-collections-gen
    /// </summary>
    /// <param name="list"></param>
    public void AddList(List<T> list)
    {
        // Both bulk methods go through the hiding Add, so they respect the lock; null or empty
        // input does nothing.
        if (list != null && list.Count > 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                Add(list[i]);
            }
        }
    }

    public void AddCollection(IEnumerable<T> collection)
    {
        if (collection != null)
        {
            foreach (var item in collection)
            {
                Add(item);
            }
        }
    }
}
