/*
 * Keeps a typed list of client connections, each holding an id, host name, nickname and timestamp.
 * Connection orders and matches by ID through CompareTo, and ConnectionList uses that comparison
 * for Contains and Remove. IndexOf instead falls back to the underlying list's own lookup.
 * OnValidate rejects anything that is not a Connection on the CollectionBase paths that validate.
 */
using System.Net.Sockets;
using System;
using UnityEngine;
namespace DALROVAN.HitMillions.Net
{
    /// <summary>
    /// 
    /// 一些客户端连接的抽象封装；
    /// 
    /// </summary>
    public class Connection : System.IComparable
    {
        private string connectionID;
        private string hostname;
        private string nick;
        private DateTime ts;

        public Connection()
        {
            connectionID = string.Empty;
            hostname = string.Empty;
            nick = string.Empty;
            ts = new DateTime();
        }

        public Connection(string connid, string connhostname, string nickname)
        {
              connectionID = connid;
              hostname = connhostname;
              nick = nickname;
        }

        public string ID
        {
            get { return connectionID; }
            set { connectionID = value; }
        }
        public string Hostname
        {
            get { return hostname; }
            set { hostname = value; }
        }

        public string Nick
        {
            get { return nick; }
            set { nick = value; }
        }

        public DateTime TS
        {
            get { return ts; }
            set { ts = value; }
        }

        /// <summary>
        /// Ordering follows string.CompareTo on the IDs, so two objects with the same ID count as
        /// equal; a null ID on this instance throws NullReferenceException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (!(obj is Connection))
                throw (new ArgumentException("Wrong Type"));
            Connection temp = (Connection)obj;
            return this.ID.CompareTo(temp.ID);
        }
    }

    public class ConnectionList : System.Collections.CollectionBase
    {
        public ConnectionList()
        {
            
        }

        public Connection this[int i] 
        {
            get { return (Connection)InnerList[i]; }
        }

        public void Add(Connection connection)
        {
            InnerList.Add(connection);
        }
        /// <summary>
        /// Contains is checked first, so the loop below always finds a match and breaks before the
        /// index passes the last element; only the first connection with that ID is removed.
        /// </summary>
        public void Remove(Connection connection) 
        {
            if (!Contains(connection))
                return;
            for (int i = 0; i <= InnerList.Count; i++) 
            {
                Connection temp = (Connection)InnerList[i];
                if (temp.CompareTo(connection) == 0)
                {
                    RemoveAt(i);
                    break;
                }                
            }
        }

        public Boolean Contains(Connection connection) 
        {
            foreach (Connection connect in InnerList)
                if (connect.CompareTo(connection) == 0) return true;
            return false;
        }

        protected override void OnValidate(object obj)
        {
            base.OnValidate(obj);
            if(!(obj is Connection))
                throw(new ArgumentException("Wrong Type"));
        }
        /// <summary>
        /// Uses ArrayList.IndexOf, which matches through Equals; Connection does not override it,
        /// so the match is by reference here, unlike Contains, which matches by ID.
        /// </summary>
        public int IndexOf(Connection connection)
        {
            return InnerList.IndexOf(connection);
        }
        public Connection[] ToArray()
        {
            return (Connection[])InnerList.ToArray(typeof(Connection));
        }
    }    
}
