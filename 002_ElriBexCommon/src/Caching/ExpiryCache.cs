/*
 * Caches values by string key with a per-key expiry kept in a parallel table; expired entries are
 * removed only when Get reads them.
 */
using System;
using System.Collections;

namespace ElriBex.Common.Caching
{
	/// <summary>
	/// ExpiryCache の概要の説明です。
	/// 有効期限付きのキャッシュオブジェクト
	/// http://www.atmarkit.co.jp/fdotnet/dotnettips/102cacheitms/cacheitems.html
	/// </summary>
	public class ExpiryCache
	{
		private Hashtable cache   = new Hashtable();
		private Hashtable expirys = new Hashtable();

		/// <summary>
		/// ExpiryCache クラスのインスタンスを初期化します。
		/// </summary>
		public ExpiryCache()
		{
		}

		/// <summary>
		/// Overwrites any existing value and expiry for the key.
		/// </summary>
		public object Insert( string key, object val, DateTime expiry )
		{
			cache[ key ] = val;
			expirys[ key ] = expiry;
			return val;
		}
	
		public object Get( string key )
		{
			object o = expirys[ key ];
			if( o == null ) return null;
			DateTime expiry = (DateTime)o;
			// An entry is still returned at exactly its expiry time; only a later time removes it.
			if( DateTime.Now.CompareTo( expiry ) > 0 ) {
				expirys.Remove( key );
				cache.Remove( key );
				return null;
			}
			return cache[ key ];
		}
	}
}
