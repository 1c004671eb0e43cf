/*
 * Keeps one typed value per storage key: Create applies the given default only when the base cache
 * reports nothing stored, and the Value setter calls Save only when the overridable Equals finds
 * the new value different from the current one.
 */
using System;
using UnityEngine;


/// <summary>
/// ローカルストレージのキャッシュデータ。
/// ひとつのキーに一種類のオブジェクトを格納する簡易なキャッシュ仕様としています。
/// </summary>
/// <typeparam name="T">キャッシュするデータのデータ型</typeparam>
public abstract class LocalCache<T> : LocalCache
{
    // キャッシュに使用する情報の名称
    private string key;
    // キャッシュに格納した値
    protected T val;


    // コンストラクタは外部から使用できないようアクセスレベルをprotectにしています。
    protected LocalCache()
    {
    }


    /// <summary>
    /// キャッシュを作成する
    /// </summary>
    /// <typeparam name="U">作成するキャッシュ</typeparam>
    /// <param name="key">キャッシュの名称</param>
    /// <param name="defaultValue">キーに対するデフォルト値</param>
    /// <returns>作成されたキャッシュのインスタンス</returns>
    public static U Create<U>(string key, T defaultValue) where U : LocalCache<T>, new()
    {
        U cache = LocalCache.Create<U>(key);

        // The default is used only when IsEmpty holds, so an existing value for the key wins over
        // it.
        if (cache.IsEmpty)
        {
            cache.val = defaultValue;
        }

        return cache;
    }


    /// <summary>
    /// データの設定/取得プロパティ
    /// </summary>
    public virtual T Value
    {
        get
        {
            return val;
        }
        set
        {
            // An equal value returns early, so repeated assignments of the same value never call
            // Save.
            if (this.Equals(val, value))
            {
                return;
            }

            val = value;
            Save();
        }
    }


    /// <summary>
    /// ２つのオブジェクトの値が等しいかを判定する仮想メソッド
    /// 作成時はユーザーでEqualの定義をしてください。
    /// ここでの定義とします。
    /// </summary>
    /// <param name="lhs">第1引数</param>
    /// <param name="rhs">第2引数</param>
    /// <returns>
    /// lhsとrhsが等しいか
    /// - <c>true</c> 等しい
    /// - <c>false</c> 等しくない
    /// </returns>
    protected virtual bool Equals(T lhs, T rhs)
    {
        // This falls back to the value's own Equals, which means reference identity for reference
        // types that do not override it.
        return object.Equals(lhs, rhs);
    }
}
