/*
 * Declares the slot operations that StoragesModule forwards to by storage id, along with a
 * listener list that InvokeChange notifies. StoragesModule.AddFrom treats the value Add returns as
 * the number of items placed, and removes that many from the source slot one at a time.
 */
using System;
using System.Collections.Generic;
using SharedLogic.ConcreteSharedLogic.Items;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    /// <summary>
    /// A list of item slots that StoragesModule reaches by storage id.
    /// </summary>
    public interface IStorage
    {
        void SetAt(int index, string item, byte count, byte collectedCount, int durability = 0);
        int Count(string id);
        List<GameItemsStack> GetAllElements();
        GameItemsStack GetAt(int index);
        void RemoveAt(int index, bool silence = false);
        void RemoveOneAt(int index);
        int GetFreeStacksCount();
        int Add(string item, int count, int collectedCount, float durabilityMult = 1f);
        void AddListener(Action action);
        void RemoveListener(Action action);
        void InvokeChange();
        void Separate(int index);
        void Remove(string id, int count);
        int GetMaxCapacity();
        int GetFreeStackIndex();
        int FreeCountFor(string id);
    }
}
