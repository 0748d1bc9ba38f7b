// The plugin manager's general-purpose callback delegates.
public delegate void PMAction();
public delegate void PMAction<T>(T arg);
public delegate void PMAction<T1, T2>(T1 arg1, T2 arg2);
public delegate void PMAction<T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4);
