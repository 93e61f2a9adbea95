/*
 * Converts between the server's JSON and the game's data types, using the JSONObject type for
 * parsing and printing. encodeRequest builds the outgoing request text, and decodeResponse turns a
 * reply into a ResponseData of status, error and string parameters. The four track parsers each
 * read one fixed position of the value they are given: 0 for the track, 1 for the score event, 2
 * for the route and 3 for the points of interest, so the data must keep that order. Within each
 * object, fields are matched by key name, unknown keys are skipped, and missing ones leave default
 * values. accessData writes a whole tree to the Unity log.
 */
using UnityEngine;
using System.Collections.Generic;

public class Json {

	public Json() { }

	/// <summary>
	/// Builds the request text from the action string under the action key and each dictionary
	/// entry as a string field of a nested parameters object. For example, loginPlayer with
	/// nickName=x gives an object whose action is loginPlayer and whose parameters hold nickName=x.
	/// Values always go out as JSON strings, so numbers must already be text.
	/// </summary>
	public string encodeRequest(string _action, Dictionary<string, string> _parameters) {
		JSONObject jsonRequest = new JSONObject (JSONObject.Type.OBJECT);
		jsonRequest.AddField (Constants.action, _action);

		JSONObject jsonParameters = new JSONObject (JSONObject.Type.OBJECT);
		// Dictionary keys are unique, so the parameters object never repeats a key; field order
		// follows the dictionary's enumeration.
		foreach (KeyValuePair<string, string> kp in _parameters) {
			jsonParameters.AddField (kp.Key, kp.Value);
		}
		jsonRequest.AddField (Constants.parameters, jsonParameters);
		return jsonRequest.Print ();    
	}

	/// <summary>
	/// Reads a server reply into a ResponseData: status and error become strings, and each field of
	/// the nested parameters object is added by key with its str value. Keys come from obj.keys at
	/// the same index as obj.list, so the two stay paired. Unknown top-level keys are ignored, and
	/// absent ones leave the ResponseData defaults.
	/// </summary>
	public ResponseData decodeResponse(JSONObject obj) {
		ResponseData responseData = new ResponseData ();
		string key;
		for (int i = 0; i < obj.list.Count; i++) {
			key = obj.keys [i];

			if (key.Equals (Constants.status)) {
				responseData.status = obj.GetField(Constants.status).str;
			} else if (key.Equals (Constants.error)) {
				responseData.error = obj.GetField(Constants.error).str;
			} else if (key.Equals (Constants.parameters)) {
				// list[i] is the value paired with the matched key, so no second lookup by name is
				// needed here.
				JSONObject jsonParameters = obj.list [i];

				for (int j = 0; j < jsonParameters.list.Count; j++) {
					// This overwrites key, but the outer loop reloads it from obj.keys[i] at the
					// top of every pass, so later comparisons still see top-level keys.
					key = jsonParameters.keys [j];
					responseData.parameters.Add (key, jsonParameters.GetField (key).str);
				}
			}
		}
		return responseData;
	}

	/// <summary>
	/// Builds a TrackData from the track block: id, version, name and movieIntro as strings, plus
	/// the nested help object with a phone number and three integer score penalties.
	/// </summary>
	public TrackData getTrackData(JSONObject obj) {
		string key;
		// The track block must be the first child of obj; nothing checks the count, so an empty
		// list throws.
		JSONObject jsonTrack =  obj.list[0];
		TrackData trackData = new TrackData ();
		for (int i = 0; i < jsonTrack.Count; i++) {
			key = jsonTrack.keys [i];

			if (key.Equals ("id")) {
				trackData.ID = jsonTrack.GetField("id").str;
			} else if (key.Equals ("version")) {
				trackData.version = jsonTrack.GetField("version").str;
			} else if (key.Equals ("name")) {
				trackData.name = jsonTrack.GetField("name").str;
			} else if (key.Equals ("movieIntro")) {
				trackData.movieIntro = jsonTrack.GetField("movieIntro").str;
			} else if (key.Equals ("help")) {
				// help is taken from its position in the list, and its own keys are matched the
				// same way one level down.
				JSONObject jsonHelp = jsonTrack.list [i];
				for (int j = 0; j < jsonHelp.list.Count; j++) {
					key = jsonHelp.keys [j];
					if (key.Equals ("phoneNumber")) {
						trackData.help.phoneNumber = jsonHelp.GetField("phoneNumber").str;
					} else if (key.Equals ("phoneScorePenalty")) {
						// The (int) cast drops any fraction toward zero: a penalty of 2.9 becomes
						// 2, and -2.9 becomes -2.
						trackData.help.phoneScorePenalty = (int) jsonHelp.GetField("phoneScorePenalty").n;
					} else if (key.Equals ("compassScorePenalty")) {
						trackData.help.compassScorePenalty = (int) jsonHelp.GetField("compassScorePenalty").n;
					} else if (key.Equals ("revealMapScorePenalty")) {
						trackData.help.revealMapScorePenalty = (int) jsonHelp.GetField("revealMapScorePenalty").n;
					}
				}
			}
		}
		return trackData;
	}

	public ScoreEventData getScoreEventData(JSONObject obj) {
		string key;
		// Score-event data sits at index 1 of obj; score is truncated to int, while message and
		// urlLink are kept as strings.
		JSONObject jsonScoreEventData =  obj.list[1];
		ScoreEventData scoreEventData = new ScoreEventData ();
		for (int i = 0; i < jsonScoreEventData.Count; i++) {
			key = jsonScoreEventData.keys [i];

			if (key.Equals ("score")) {
				scoreEventData.score = (int) jsonScoreEventData.GetField("score").n;
			} else if (key.Equals ("message")) {
				scoreEventData.message = jsonScoreEventData.GetField("message").str;
			} else if (key.Equals ("urlLink")) {
				scoreEventData.urlLink = jsonScoreEventData.GetField("urlLink").str;
			}
		}
		return scoreEventData;
	}

	public RouteData getRouteData(JSONObject obj) {
		// Index 2 holds the route as an array of points, each an unnamed two-element array read by
		// position as latitude, then longitude.
		JSONObject jsonRouteData =  obj.list[2];
		RouteData routeData = new RouteData();

		GPSPoint gps;
		foreach (JSONObject jsonGPSPoint in jsonRouteData.list) {
			gps = new GPSPoint();
			// For example, [[48.85, 2.35], [48.86, 2.36]] gives two points in that order, the
			// first with latitude 48.85 and longitude 2.35. A point with fewer than two numbers
			// throws, and extra numbers are ignored.
			JSONObject jsonLatitude = jsonGPSPoint.list[0];
			JSONObject jsonLongitude = jsonGPSPoint.list[1];
			gps.latitude = (float) jsonLatitude.n;
			gps.longitude = (float) jsonLongitude.n;
			routeData.gpsPointList.Add(gps);
		}
		return routeData;
	}

	public POIData[] getPOIDataArray(JSONObject obj) {
		string key;
		// Index 3 holds the points of interest as an array; the result has exactly one POIData per
		// element, in the same order.
		JSONObject jsonPOIDataList = obj.list [3];
		POIData[] poiDataList = new POIData[jsonPOIDataList.list.Count];
		int poiDataListIndex = 0;
		foreach (JSONObject jsonPOIData in jsonPOIDataList.list) {
			// Sections are written straight into members such as poiData.general and poiData.gps,
			// so those members must be usable as soon as a POIData is constructed.
			POIData poiData = new POIData();

			for (int i = 0; i < jsonPOIData.list.Count; i++) {
				// Each point of interest is an object whose known sections are general, gps,
				// scene, dialog and interaction; any other key is skipped, and a missing section
				// keeps its default values.
				key = jsonPOIData.keys [i];

				if (key.Equals ("general")) {
					JSONObject jsonGeneral = jsonPOIData.list [i];
					for (int j = 0; j < jsonGeneral.list.Count; j++) {
						// The inner loops reuse key, but the POI loop reloads it from
						// jsonPOIData.keys[i] on each pass, so section matching is unaffected.
						key = jsonGeneral.keys [j];

						if (key.Equals ("id")) {
							poiData.general.id = jsonGeneral.GetField("id").str;
						} else if (key.Equals ("name")) {
							poiData.general.name = jsonGeneral.GetField("name").str;
						} else if (key.Equals ("description")) {
							poiData.general.description = jsonGeneral.GetField("description").str;
						} else if (key.Equals ("hidden")) {
							poiData.general.hidden = jsonGeneral.GetField("hidden").b;
						} else if (key.Equals ("linkedId")) {
							poiData.general.linkedId = jsonGeneral.GetField("linkedId").str;
						}
					}
				} else if (key.Equals ("gps")) {
					JSONObject jsonGPS = jsonPOIData.list [i];
					for (int k = 0; k < jsonGPS.list.Count; k++) {
						key = jsonGPS.keys [k];

						if (key.Equals ("latitude")) {
							poiData.gps.latitude = (float) jsonGPS.GetField("latitude").n;
						} else if (key.Equals ("longitude")) {
							poiData.gps.longitude = (float) jsonGPS.GetField("longitude").n;
						} else if (key.Equals ("sensibilityProximity")) {
							poiData.gps.sensibilityProximity = (float) jsonGPS.GetField("sensibilityProximity").n;
						}
					}
				} else if (key.Equals ("scene")) {
					JSONObject jsonScene = jsonPOIData.list [i];
					for (int j = 0; j < jsonScene.list.Count; j++) {
						key = jsonScene.keys [j];

						if (key.Equals ("showIntro")) {
							poiData.scene.showIntro = jsonScene.GetField("showIntro").b;
						} else if (key.Equals ("icon")) {
							poiData.scene.icon = jsonScene.GetField("icon").str;
						} else if (key.Equals ("background")) {
							poiData.scene.background = jsonScene.GetField("background").str;
						} else if (key.Equals ("sound")) {
							poiData.scene.sound = jsonScene.GetField("sound").str;
						}
					}
				} else if (key.Equals ("dialog")) {
					// dialog is an array; each element becomes one DialogData, appended to
					// dialogList in source order, with its type, characters and discussion lines.
					JSONObject jsonDialog = jsonPOIData.list [i];
					for (int j = 0; j < jsonDialog.list.Count; j++) {
						// Dialog entries are unnamed, so they are taken by index j rather than by
						// key.
						JSONObject jsonDialogData = jsonDialog.list [j];
						DialogData dialogData = new DialogData();

						for (int k = 0; k < jsonDialogData.list.Count; k++) {
							key = jsonDialogData.keys [k];

							if (key.Equals ("type")) {
								dialogData.type = jsonDialogData.GetField("type").str;
							} else if (key.Equals ("character")) {
								// character and discussion are arrays of objects; each element is
								// built into a struct and added in order.
								JSONObject jsonCharacterList = jsonDialogData.list [k];
								
								for (int l = 0; l < jsonCharacterList.list.Count; l++) {
									JSONObject jsonCharacter = jsonCharacterList.list [l];
									CharacterData characterData = new CharacterData();

									for (int m = 0; m < jsonCharacter.list.Count; m++) {
										key = jsonCharacter.keys [m];

										if (key.Equals ("name")) {
											characterData.name = jsonCharacter.GetField("name").str;
										} else if (key.Equals ("code")) {
											characterData.code = jsonCharacter.GetField("code").str;
										} else if (key.Equals ("position")) {
											characterData.position = jsonCharacter.GetField("position").str;
										} else if (key.Equals ("color")) {
											characterData.color = jsonCharacter.GetField("color").str;
										} else if (key.Equals ("sound")) {
											characterData.sound = jsonCharacter.GetField("sound").str;
										} 
									}
									// CharacterData is a struct, so the list receives a copy taken
									// after all of its fields are filled.
									dialogData.characterList.Add(characterData);
								}
							} else if (key.Equals ("discussion")) {
								JSONObject jsonDiscussionList = jsonDialogData.list [k];
								
								for (int l = 0; l < jsonDiscussionList.list.Count; l++) {
									JSONObject jsonDiscussion = jsonDiscussionList.list [l];
									DiscussionData discussionData = new DiscussionData();
									
									for (int m = 0; m < jsonDiscussion.list.Count; m++) {
										key = jsonDiscussion.keys [m];

										if (key.Equals ("code")) {
											discussionData.code = jsonDiscussion.GetField("code").str;
										} else if (key.Equals ("text")) {
											discussionData.text = jsonDiscussion.GetField("text").str;
										} else if (key.Equals ("animation")) {
											discussionData.animation = jsonDiscussion.GetField("animation").str;
										} 
									}
									dialogData.discussionList.Add(discussionData);
								}
							}
						}
						poiData.dialogList.Add(dialogData);
					}
				}else if (key.Equals ("interaction")) {
					// interaction may hold question, explanation, videoCamera, arVideoCamera and
					// puzzle. Each fills one member of interactionData, so a repeated kind
					// replaces the earlier one.
					JSONObject jsonInteraction = jsonPOIData.list [i];
					for (int j = 0; j < jsonInteraction.list.Count; j++) {
						key = jsonInteraction.keys [j];
						if (key.Equals ("question")) {
							QuestionData questionData = new QuestionData();
							JSONObject jsonQuestion = jsonInteraction.list [j];
							
							for (int k = 0; k < jsonQuestion.list.Count; k++) {
								key = jsonQuestion.keys [k];
								
								// The question object has its own field, also named question,
								// which holds the question text.
								if (key.Equals ("question")) {
									questionData.question = jsonQuestion.GetField("question").str;
								} else if (key.Equals ("answer")) {
									// answer is an array whose str values are appended to
									// answerList in order.
									JSONObject jsonAnswer = jsonQuestion.GetField("answer");
									for (int l = 0; l < jsonAnswer.list.Count; l++) {
										JSONObject jsonValue = jsonAnswer.list [l];
										string value = jsonValue.str;
										questionData.answerList.Add(value);
									}
								} else if (key.Equals ("solution")) {
									questionData.solution = jsonQuestion.GetField("solution").str;
								} else if (key.Equals ("solutionMargin")) {
									// solutionMargin and the four score values are truncated to
									// int, like the help penalties.
									questionData.solutionMargin = (int) jsonQuestion.GetField("solutionMargin").n;
								} else if (key.Equals ("canRetry")) {
									questionData.canRetry = jsonQuestion.GetField("canRetry").b;
								} else if (key.Equals ("givesScore")) {
									questionData.givesScore = jsonQuestion.GetField("givesScore").b;
								} else if (key.Equals ("scoreSuccess")) {
									questionData.scoreSuccess = (int) jsonQuestion.GetField("scoreSuccess").n;
								} else if (key.Equals ("scoreFailure")) {
									questionData.scoreFailure = (int) jsonQuestion.GetField("scoreFailure").n;
								} else if (key.Equals ("scoreRetryFailure")) {
									questionData.scoreRetryFailure = (int) jsonQuestion.GetField("scoreRetryFailure").n;
								} else if (key.Equals ("scoreSkip")) {
									questionData.scoreSkip = (int) jsonQuestion.GetField("scoreSkip").n;
								}
							}

							poiData.interactionData.questionData = questionData;
							
						} else if (key.Equals ("explanation")) {
							ExplanationData explanationData = new ExplanationData();
							
							JSONObject jsonExplanation = jsonInteraction.list [j];
							
							for (int k = 0; k < jsonExplanation.list.Count; k++) {
								key = jsonExplanation.keys [k];
								
								// Only the media array is read from an explanation; each media
								// entry may carry title, text, image, video and sound as strings.
								if (key.Equals ("media")) {
									JSONObject jsonMediaList = jsonExplanation.list [k];
									
									for (int l = 0; l < jsonMediaList.list.Count; l++) {
										JSONObject jsonMedia = jsonMediaList.list [l];
										MediaData mediaData = new MediaData();
										
										for (int m = 0; m < jsonMedia.list.Count; m++) {
											key = jsonMedia.keys [m];
											
											if (key.Equals ("title")) {
												mediaData.title = jsonMedia.GetField("title").str;
											} else if (key.Equals ("text")) {
												mediaData.text = jsonMedia.GetField("text").str;
											} else if (key.Equals ("image")) {
												mediaData.image = jsonMedia.GetField("image").str;
											} else if (key.Equals ("video")) {
												mediaData.video = jsonMedia.GetField("video").str;
											} else if (key.Equals ("sound")) {
												mediaData.sound = jsonMedia.GetField("sound").str;
											} 
										}
										explanationData.mediaList.Add(mediaData);
									}
								}
							}
							
							poiData.interactionData.explanationData = explanationData;
							
						} else if (key.Equals ("videoCamera")) {
							VideoCameraData videoCameraData = new VideoCameraData();
							
							JSONObject jsonVideoCamera = jsonInteraction.list [j];
							
							for (int k = 0; k < jsonVideoCamera.list.Count; k++) {
								key = jsonVideoCamera.keys [k];
								
								if (key.Equals ("takePicture")) {
									videoCameraData.takePicture = jsonVideoCamera.GetField("takePicture").b;
								} else if (key.Equals ("useFrontCamera")) {
									videoCameraData.useFrontCamera = jsonVideoCamera.GetField("useFrontCamera").b;
								} else if (key.Equals ("overlayImage")) {
									videoCameraData.overlayImage = jsonVideoCamera.GetField("overlayImage").str;
								}
							}
							
							poiData.interactionData.videoCameraData = videoCameraData;
						} else if (key.Equals ("arVideoCamera")) {
							ARVideoCameraData arVideoCameraData = new ARVideoCameraData();
							
							JSONObject jsonARVideoCamera = jsonInteraction.list [j];
							
							for (int k = 0; k < jsonARVideoCamera.list.Count; k++) {
								key = jsonARVideoCamera.keys [k];
								
								if (key.Equals ("greenMovie")) {
									arVideoCameraData.greenMovie = jsonARVideoCamera.GetField("greenMovie").str;
								} else if (key.Equals ("greenColor")) {
									arVideoCameraData.greenColor = jsonARVideoCamera.GetField("greenColor").str;
								} else if (key.Equals ("horizontalDegree")) {
									// Angles are truncated to int, while distanceFactor and
									// scaleFactor keep their fractions as float.
									arVideoCameraData.horizontalDegree = (int) jsonARVideoCamera.GetField("horizontalDegree").n;
								} else if (key.Equals ("verticalDegree")) {
									arVideoCameraData.verticalDegree = (int) jsonARVideoCamera.GetField("verticalDegree").n;
								} else if (key.Equals ("distanceFactor")) {
									arVideoCameraData.distanceFactor = (float) jsonARVideoCamera.GetField("distanceFactor").n;
								} else if (key.Equals ("scaleFactor")) {
									arVideoCameraData.scaleFactor = (float) jsonARVideoCamera.GetField("scaleFactor").n;
								}
							}
							
							poiData.interactionData.arVideoCameraData = arVideoCameraData;
						} else if (key.Equals ("puzzle")) {
                            PuzzleData puzzleData = new PuzzleData();
							
							JSONObject jsonPuzzle = jsonInteraction.list [j];
							
							for (int k = 0; k < jsonPuzzle.list.Count; k++) {
								key = jsonPuzzle.keys [k];
								
								if (key.Equals ("image")) {
									puzzleData.image = jsonPuzzle.GetField("image").str;
								} else if (key.Equals ("givesScore")) {
									puzzleData.givesScore = jsonPuzzle.GetField("givesScore").b;
								} else if (key.Equals ("scoreSuccess")) {
									puzzleData.scoreSuccess = (int) jsonPuzzle.GetField("scoreSuccess").n;
								} else if (key.Equals ("scoreSkip")) {
                                    puzzleData.scoreSkip = (int)jsonPuzzle.GetField("scoreSkip").n;
								}
							}
							
							poiData.interactionData.puzzleData = puzzleData;
						}
					}
				}
			}
			// poiDataListIndex counts alongside the foreach, so each point of interest lands at
			// the position it had in the JSON array.
			poiDataList[poiDataListIndex] = poiData;
			poiDataListIndex++;
		}
		return poiDataList;
	}

	/// <summary>
	/// Walks any JSON value depth first and writes it to the Unity log. An object logs OBJECT and
	/// each key before its value, an array logs ARRAY before each element, and leaves log their
	/// string, number, boolean or NULL. The recursion goes as deep as the input is nested.
	/// </summary>
	public void accessData(JSONObject obj){
		switch (obj.type) {
			case JSONObject.Type.OBJECT:
				for(int i = 0; i < obj.list.Count; i++){
					string key = obj.keys[i];
					JSONObject j = obj.list[i];
					Debug.Log("OBJECT");
					Debug.Log(key);
					accessData(j);
				}
				break;
			case JSONObject.Type.ARRAY:
				foreach(JSONObject j in obj.list){
					Debug.Log("ARRAY");
					accessData(j);
				}
				break;
			case JSONObject.Type.STRING:
				Debug.Log(obj.str);
				break;
			case JSONObject.Type.NUMBER:
				Debug.Log(obj.n);
				break;
			case JSONObject.Type.BOOL:
				Debug.Log(obj.b);
				break;
			case JSONObject.Type.NULL:
				Debug.Log("NULL");
				break;
		}
	}  


}
