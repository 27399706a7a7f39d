/*
 * A pool that keeps returned objects in one queue per key. New takes a queued object for the key
 * and re-initializes it, or else creates one through CreateObject and stores the key on it. Delete
 * reads that key back, runs the removal hook and queues the object. The default hooks act only on
 * values that implement IObjectPoolEntity, whose __Key holds the key; any other value maps to
 * default(K).
 */
using System.Collections;
using System.Collections.Generic;

namespace Framework{
// 对象池
public class ObjectPool<K, V>{
	// 创建器，用于改造类
	public delegate V CreateDelegate(K k);
	/// <summary>
	/// Without it, CreateObject returns default(V), which is null for reference types.
	/// </summary>
	protected CreateDelegate OnCreate{get;set;}

	// 存储被复用的对象
	protected Dictionary<K, Queue<V>> dict = new Dictionary<K, Queue<V>>();

	// 创建一个对象
	public virtual V New(K k){
		V v = default(V);
		// A key stays in the dictionary after its queue runs empty; an empty queue creates anew.
		if(dict.ContainsKey(k) && dict[k].Count > 0){
			// 从复用队列中创建
			Queue<V> queue = dict[k];
			v = queue.Dequeue();

			// 初始化。用此代替Reset
			this.InitObject(v);
		}else{
			// 真实创建一个对象
			v = CreateObject(k);

			// 设置key
			SetObjectKey(v, k);
		}
		return v;
	}

	// 回收一个对象
	public virtual void Delete(V v)
	{
		// The key comes from the object, not the caller, so an object returns to the queue of the
		// key it was created with.
		K k = GetObjectKey(v);

		Queue<V> queue = null;
		if(dict.ContainsKey(k)){
			queue = dict[k];
		}else{
			queue = new Queue<V>();
			dict[k] = queue;
		}

		// 移除。用此代替清理工作
		this.RemoveObject (v);

		queue.Enqueue(v);
	}

	// 清空池子
	public virtual void Clear(){
		// Drops the queued objects without calling any hook on them.
		dict.Clear ();
	}

	// 真实创建对象
	public virtual V CreateObject(K k){
		if(OnCreate!=null){
			return OnCreate (k);
		}

		return default(V);
	}

	// 获取对象实体
	protected virtual IObjectPoolEntity GetObjectEntity(V v)
	{
		// 默认，如果是从IObjectPoolEntity
		if(v is IObjectPoolEntity){
			return (IObjectPoolEntity)v;
		}
		return null;
	}

	// 初始化对象
	protected virtual void InitObject(V v){
		IObjectPoolEntity e = this.GetObjectEntity (v);
		if(e!=null){
			e.__OnInit ();
		}
	}

	// 移除对象
	protected virtual void RemoveObject(V v){
		IObjectPoolEntity e = this.GetObjectEntity (v);
		if(e!=null){
			e.__OnRemove ();
		}
	}

	// 设置对象的key
	protected virtual void SetObjectKey(V v, K k){
		IObjectPoolEntity e = this.GetObjectEntity (v);
		if(e!=null){
			e.__Key = k;
		}
	}

	// 获取对象的key
	protected virtual K GetObjectKey(V v){
		IObjectPoolEntity e = this.GetObjectEntity (v);
		if(e!=null){
			// The stored key is cast back to K; a key of another type makes the cast throw.
			return (K)e.__Key;
		}
		return default(K);
	}
}	// ObjectPool
}	// Framework
