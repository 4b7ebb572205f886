/*
 * Hands out non-negative integer IDs from one shared instance, always reusing the lowest free
 * value, and can tie each ID to a caller's key. m_IDList holds the IDs in use and m_IDKeyMapper
 * maps ID to key. AssignID(key) first takes an ID through AssignID() and then records the pair,
 * while DeleteID drops both entries so the value can be handed out again. Every ID method locks
 * the instance; the nested locks taken when AssignID(key) calls AssignID() and FindNextID succeed
 * because C# lock is reentrant on the same thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace mivaVel.Input
{
    /// <summary>
    /// Device ID manager is responsible to generate device IDs
    /// </summary>
     public sealed class DeviceIDManager
     {
          /// <summary>
          /// Keyed by ID, valued by the caller's key; AssignID(key) refuses a key already among the
          /// values, so each key maps to at most one ID.
          /// </summary>
          private Dictionary< int, int >  m_IDKeyMapper;
          /// <summary>
          /// IDs currently handed out; FindNextID scans it for the first gap.
          /// </summary>
          private List< int >             m_IDList;

          /// <summary>
          /// Gets the instance.
          /// </summary>
          public static DeviceIDManager Instance
          {
               get
               {
                    // The outer test skips locking once the instance exists; the inner test under
                    // m_SyncRoot stops two threads that both saw null from each creating one.
                    if (m_Instance == null)
                    {
                         lock (m_SyncRoot)
                         {
                              if (m_Instance == null)
                                   m_Instance = new DeviceIDManager();
                         }
                    }

                    return m_Instance;
               }
          }

          /// <summary>
          /// Private device ID manager constructor
          /// </summary>
          private DeviceIDManager()
          {
               m_IDKeyMapper = new Dictionary< int, int >();
               m_IDList      = new List< int >();
          }

          /// <summary>
          /// Assigns the ID.
          /// </summary>
          public int AssignID()
          {
               lock (this) 
               {
                    int nextID = FindNextID();

                    if (false == m_IDList.Contains(nextID))
                    {
                         m_IDList.Add(nextID);
                         return nextID;
                    }
                    else
                         throw new InvalidOperationException("ID list already contains ID");
               }
          }

          /// <summary>
          /// Assigns the ID with a key for the identification.
          /// </summary>
          /// <param name="key">The key.</param>
          public int AssignID(int key)
          {
               lock (this)
               {
                    // If the key is already mapped, the exception below leaves the ID just taken
                    // by AssignID() in m_IDList without a mapping.
                    int nextID = AssignID();

                    if (  false == m_IDKeyMapper.Keys.Contains(nextID)
                       && false == m_IDKeyMapper.Values.Contains(key))
                    {
                         m_IDKeyMapper.Add(nextID, key);
                         return nextID;
                    }
                    else
                         throw new InvalidOperationException("Mapper already contains ID");
               }
          }

          /// <summary>
          /// Check for key existance in mapping
          /// </summary>
          /// <param name="key"> The key</param>
          public bool DoesIDExist(int key)
          {
               lock (this)
               {
                    foreach (KeyValuePair< int, int > elem in m_IDKeyMapper)
                    {
                         // A key counts only while its mapped ID is still in m_IDList.
                         if ( key == elem.Value && m_IDList.Contains( elem.Key ) )
                              return true;
                    }

                    return false;
               }
          }

          /// <summary>
          /// Gets the ID to the corresponding key.
          /// </summary>
          /// <param name="key">The key.</param>
          public int GetID(int key)
          {
               lock (this)
               {
                    if (m_IDKeyMapper.Values.Contains(key))
                    {
                         foreach (KeyValuePair< int, int > elem in m_IDKeyMapper)
                         {
                              if ( key == elem.Value && m_IDList.Contains( elem.Key ) )
                                   return elem.Key;
                         }
                    }

                    throw new InvalidOperationException("Can not find ID");
               }
          }

          /// <summary>
          /// Delete specified ID
          /// </summary>
          /// <param name="ID">The ID.</param>
          public bool DeleteID(int ID)
          {
               lock (this)
               {
                    // With 0, 1 and 2 assigned, DeleteID(1) returns true and the next AssignID()
                    // yields 1 again; an ID that is not assigned returns false and changes
                    // nothing.
                    if (m_IDList.Contains(ID))
                    {
                         if (m_IDKeyMapper.Keys.Contains(ID))
                              m_IDKeyMapper.Remove(ID);

                         m_IDList.Remove(ID);
                         return true;
                    }

                    return false;
               }
          }

          /// <summary>
          /// Finds the next assignable ID.
          /// Linear search.
          /// </summary>
          private int FindNextID()
          {
               lock (this)
               {
                    int i;
                    // Counts up from 0 and returns the first value missing from m_IDList, so each
                    // candidate costs a full list scan; the throw is reached only when every value
                    // below int.MaxValue is taken.
                    for (i = 0; i < int.MaxValue; ++i)
                    {
                         if (false == m_IDList.Contains(i))
                              return i;
                    }

                    throw new InvalidOperationException("There is no free ID");
               }
          }

          // Singleton usage members
          private static object m_SyncRoot = new Object();
          private static volatile DeviceIDManager m_Instance;
     }
}
