// Stand-in for DOTween's getter and setter delegates (not DOTween's code): the types DOTween.ToAlpha takes.
namespace DG.Tweening.Core;

public delegate T DOGetter<out T>();

public delegate void DOSetter<in T>(T pNewValue);
