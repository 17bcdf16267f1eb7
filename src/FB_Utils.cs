/// <summary>
/// Plain enums; FB_Gender is numbered from 1, so its default zero value matches no named member.
/// </summary>
public enum FB_RequestActionType {
	Send,
	AskFor,
	Turn,
	Undefined
}

public enum FB_ProfileImageSize {
	large,
	normal,
	small,
	square
}

public enum FB_HttpMethod {
	GET,
	POST,
	DELETE
}

public enum FB_PermissionStatus {
	Granted,
	Declined
}

public enum FB_AppRequestState {
	Pending,
	Deleted
}
public enum FB_Gender {
	Male = 1,
	Female = 2
}
