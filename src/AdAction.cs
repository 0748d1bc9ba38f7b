// Generic forms of the providers' AdAction callback (the plain AdAction is in AndroidUtilitiesManager.cs).
public delegate void AdAction<T>(T arg);
public delegate void AdAction<T1, T2>(T1 arg1, T2 arg2);
