/*
 * The store and device family an app build targets; AppConfig.platform holds it. The member names
 * keep the casing their callers use.
 */
public enum Platform {
	google,
	microsoft,
	iOS,
	Android,
	Web,
	Amazon
}
