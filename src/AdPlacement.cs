public enum AdPlacement {
	sun,
	cloud,
	tractor,
	payday,
	welcome
}
