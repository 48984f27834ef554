using CotcSdk;
using UnityEngine;
using elvevo.chain;
using System;
using System.Collections.Generic;
using System.Linq;


namespace elvevo.social{
	/// <summary>
	/// All members are static, so every chain and the FacebookUtil and GameCenterUtil steps share
	/// one Cloud, one Gamer and the same new-player flags.
	/// </summary>
	internal class ClanOfTheCloudUtil  {


		/// <summary>
		/// Set only in PrepareEventLoop, after a Login or TryToResume succeeds; it stays null until
		/// then, and the later steps dereference it.
		/// </summary>
		public static Gamer Gamer;
		public static GamerProfile GamerProfile;
		/// <summary>
		/// Loop listens on the default domain (string.Empty) and LoopCross on
		/// GameStatic.CROSS_DOMAIN; a later login replaces both.
		/// </summary>
		public static DomainEventLoop Loop;
		public static DomainEventLoop LoopCross;
		/// <summary>
		/// Assigned once by InitCloud; GetServerTime, Login and TryToResume call it directly, so
		/// InitCloud has to come first in the chain.
		/// </summary>
		public static Cloud Cloud = null;
		static CotcSdk.CotcGameObject cotcGameObject;


		public static bool isLogged=false;
		/// <summary>
		/// newUserChecked lets DetectNewPlayer skip the server read; isOldUser gates FetchFriends,
		/// NotifyNewFriends, UploadSocialAvatar and MarkAsOldPlayer.
		/// </summary>
		static bool newUserChecked=false;
		public static bool isOldUser = false;

		/// <summary>
		/// Waits for the SDK's scene object, retrying until it exists. Once it is cached, later
		/// runs take the early return, so the unhandled-promise logger is attached only when the
		/// object is first found.
		/// </summary>
		public static void DetectInstall(Chain todo){
			todo.Todo(delegate {
				PLog.Log("detect install");

				if(cotcGameObject != null){todo.DoNext();return;}
				
				cotcGameObject = GameObject.FindObjectOfType<CotcSdk.CotcGameObject>();
				
				if(cotcGameObject == null){
					todo.RetryIn(5);
					return;
				}
				
				Promise.UnhandledException += delegate(System.Object sender, ExceptionEventArgs e) {
					PLog.Log("Unhandled Promise exception: " + e.Exception.ToString());
				};

				todo.DoNext();

			});
		}

		/// <summary>
		/// Gets the Cloud from the CotcGameObject in the scene, so it relies on DetectInstall
		/// having waited for that object. A failure to get it retries; there is no attempt limit.
		/// </summary>
		public static void InitCloud(Chain todo){
			todo.Todo(delegate {

				if(Cloud != null){
					todo.DoNext();
					return;
				}
				CotcGameObject cgo = GameObject.FindObjectOfType<CotcGameObject>();
				cgo.GetCloud().Catch(delegate(System.Exception e) {todo.RetryIn(5);}).Done(delegate(Cloud cloud) {
					Cloud = cloud;
					// On a request's first failure, UserData is still null, so the request is
					// tagged and retried after 1000. If the same request fails again, the tag is
					// present and it aborts, which gives each request exactly one retry.
					Cloud.HttpRequestFailedHandler = delegate(HttpRequestFailedEventArgs e) { 
						PLog.Log("Cloud.HttpRequestFailedHandler");
						if (e.UserData == null) {
							e.UserData = new object();
							
							e.RetryIn(1000);
						} else
						{
							e.Abort();
						}
					};
					todo.DoNext();
				});
			});

		}

		/// <summary>
		/// Reads the server's "utc" string from a ping and hands it to GameStatic.SetServerTime. A
		/// failed ping, or a rejected time, retries with no attempt limit, so the chain waits here
		/// until the time is set.
		/// </summary>
		public static void GetServerTime(Chain todo){
			todo.Todo(delegate {

				Cloud.Ping().Catch(delegate (System.Exception e){
					todo.RetryIn(5);
				}).Done(delegate (Done arg){

					if(GameStatic.SetServerTime(arg.AsBundle().GetString("utc"))){
						todo.DoNext();
					}else{
						todo.RetryIn(5);
					}


				});

			});
		}

		/// <summary>
		/// Skipped once logged in, for example after TryToResume succeeds. Otherwise it logs in
		/// with the network, user ID and token that a network-specific login step stored.
		/// </summary>
		public static void Login(Chain todo){

			todo.Todo(delegate {
				if(isLogged){
					todo.DoNext();
					return;
				}

		

				var loginInfo = todo.root.GetStoredData("loginInfo") as Dictionary<string,object>;

				// GameCenterUtil stores the network as a boxed LoginNetwork, and C# allows
				// unboxing an enum to its underlying int, which is then cast back.
				LoginNetwork network = (LoginNetwork)(int)loginInfo["network"];
				string userID = (string)loginInfo["userID"];
				string token = (string)loginInfo["token"];

				PLog.Log("network : "+network);
				PLog.Log("user ID : "+userID);
				PLog.Log("token : "+(string.IsNullOrEmpty(token) ? "none" : "set"));

                Cloud.Login(network, userID, token, false, null).Catch(delegate (System.Exception e) {
						// Up to the fourth attempt a failure retries; after that the whole chain
						// is cut, because nothing later can work without a gamer.
						if (todo.todoCount > 3) {
							todo.Cut();
						} else {
							todo.RetryIn(5);
						}
					}).Done(delegate (Gamer newGamer) {
						string gamerId = newGamer.GamerId;
						string secret = newGamer.GamerSecret;
						
						// Saving the gamer ID and secret lets TryToResume restore this session on
						// a later launch without asking the network again.
						PlayerPrefs.SetString("cotc_gamerId", gamerId);
						PlayerPrefs.SetString("cotc_secret", secret);

						PrepareEventLoop(newGamer);

						isLogged = true;
						todo.DoNext();
					});

			});
		}

		/// <summary>
		/// Restores a saved session when both values exist. A resume that keeps failing falls
		/// through with DoNext, so a later Login step can still run because isLogged stays false.
		/// Returns the same chain for chaining.
		/// </summary>
		public static Chain TryToResume(Chain todo){

			todo.Todo(delegate {
				string gamerId = PlayerPrefs.GetString("cotc_gamerId",string.Empty);
				string secret = PlayerPrefs.GetString("cotc_secret",string.Empty);


				// Empty strings are the defaults from GetString, so either value missing means
				// there is no saved session.
				if(gamerId != string.Empty && secret != string.Empty){
					Cloud.ResumeSession(gamerId, secret).Catch(delegate(System.Exception e) {
						if (todo.todoCount > 3) {
							todo.DoNext();
						} else {
							todo.RetryIn(5);
						}
					}).Done(delegate(Gamer newGamer) {
						PrepareEventLoop(newGamer);
						isLogged = true;
						// A resumed session is not checked yet, so DetectNewPlayer reads "isUser"
						// to tell whether FetchFriends, NotifyNewFriends, UploadSocialAvatar and
						// MarkAsOldPlayer still run for this gamer.
						isOldUser=false;
						newUserChecked=false;
						todo.DoNext();
					});
				}else{
					todo.DoNext();
				}
			});
			return todo;
		}
		
		/// <summary>
		/// Fetches the profile once and caches it; NotifyNewFriends reads its "displayName".
		/// </summary>
		public static void GetPlayerProfile(Chain todo){
			todo.Todo(delegate {
				if(GamerProfile != null){
					todo.DoNext();
					return;
				}
				
				
				Gamer.Profile.Get().Catch(delegate(System.Exception e) {
					if (todo.todoCount > 3) {
						todo.Cut();
					} else {
						todo.RetryIn(5);
					}
				}).Done(delegate(GamerProfile profile) {
					GamerProfile = profile;				
					todo.DoNext();
				});
			});
		}

		/// <summary>
		/// A gamer without the "isUser" key gets the GetBool default of false and is treated as
		/// new. Once checked, later runs skip the request until a resume resets the flag.
		/// </summary>
		public static void DetectNewPlayer(Chain todo){
			todo.Todo(delegate {
				if(newUserChecked){
					todo.DoNext();
					return;
				}
				Gamer.Properties.Domain(GameStatic.CROSS_DOMAIN).GetKey("isUser").Catch(delegate(System.Exception e) {
					if (todo.todoCount > 3) {
						todo.Cut();
					} else {
						todo.RetryIn(5);
					}
				}).Done(delegate(Bundle bundle) {
					isOldUser = bundle.GetBool("isUser",false);
					newUserChecked=true;
					todo.DoNext();
				});

			});


		}

		/// <summary>
		/// Uses the friend list that GameCenterUtil.GetFriendsList stored. It sends the list only
		/// for new players with at least one friend; repeated failures continue the chain instead
		/// of cutting it.
		/// </summary>
		public static void FetchFriends(Chain todo){
			todo.Todo(delegate {
				var networkFriends = todo.root.GetStoredData("networkFriends") as Dictionary<string,object>;
				List<SocialNetworkFriend> friends = networkFriends["friends"] as List<SocialNetworkFriend>;
				LoginNetwork network = (LoginNetwork)(int)networkFriends["network"];
				PLog.Log("fetching friends : "+friends.Count);
				if( (!isOldUser) && friends.Count>0 ){
					Gamer.Community.Domain(GameStatic.CROSS_DOMAIN).ListNetworkFriends(network,friends, true)
					.Catch(delegate(System.Exception e) {	
						if (todo.todoCount > 3) {
							todo.DoNext();
						} else {
							todo.RetryIn(5);
						}
					}).Done(delegate(SocialNetworkFriendResponse o) {
						todo.DoNext();
					});
				}else{
					todo.DoNext();
				}
			});
		}

		/// <summary>
		/// For new players, it builds one push message per supported language and sends it, with an
		/// empty event, to every friend on the cross domain.
		/// </summary>
		public static void NotifyNewFriends(Chain todo){
			todo.Todo(delegate {
				if(!isOldUser){
					PushNotification push = new PushNotification();
					// The loop switches the loaded language to read each translation, so the
					// original culture is saved and restored at the end to leave the UI language
					// unchanged.
					var backupCulture = SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture;
					var cultures = SmartLocalization.LanguageManager.Instance.GetSupportedLanguages();
					for(int i = 0;i<cultures.Count;i++){
						SmartLocalization.LanguageManager.Instance.ChangeLanguage(cultures[i].languageCode);
						string notifText = SmartLocalization.LanguageManager.Instance.GetTextValue("newPlayerNotification");
						// "{friend}" is replaced with this gamer's display name, which needs
						// GetPlayerProfile to have run first.
						notifText = notifText.Replace("{friend}",(string)GamerProfile["displayName"]);
						push.Message(cultures[i].languageCode,notifText);
					}
					SmartLocalization.LanguageManager.Instance.ChangeLanguage(backupCulture);
					Gamer.Community.Domain(GameStatic.CROSS_DOMAIN).ListFriends(false).Catch(delegate(System.Exception e) {	
						if (todo.todoCount > 3) {
							todo.DoNext();
						} else {
							todo.RetryIn(5);
						}
					}).Done(delegate(NonpagedList<GamerInfo> gamersInfo) {
						for(int i = 0;i<gamersInfo.Count;i++){
							var gamerInfo = gamersInfo[i];
							Bundle empty = Bundle.CreateObject();
							// Sends are not awaited: DoNext runs right after the loop while the
							// events are still in flight.
							Gamer.Community.Domain(GameStatic.CROSS_DOMAIN).SendEvent(gamerInfo.GamerId,empty,push).Done(delegate (Done dummy){
								PLog.Log("Sent event to gamer "+gamerInfo.GamerId);
							});
						}
						todo.DoNext();
					});
				}else{
					todo.DoNext();
				}
			});
		}

		/// <summary>
		/// Writes "isUser" = true, allowing more than five attempts before it moves on. It sets
		/// both flags, so any of the new-player steps placed after it in the chain would skip.
		/// </summary>
		public static Chain MarkAsOldPlayer(Chain todo){
			todo.Todo(delegate {
				if(isOldUser){
					todo.DoNext();
					return;
				}
				Gamer.Properties.Domain(GameStatic.CROSS_DOMAIN).SetKey("isUser",new Bundle(true))
				.Catch(delegate(System.Exception e) {	
					if (todo.todoCount > 5) {
						todo.DoNext();
					} else {
						todo.RetryIn(5);
					}
				}).Done(delegate(Done arg) {
					isOldUser=true;
					newUserChecked=true;
					todo.DoNext();
				});

			});
			return todo;
		}

		/// <summary>
		/// For new players, it uploads the local user's picture as a quality-75 JPEG and stores the
		/// returned "getURL" as "thumbURL". Old players store nothing under that key.
		/// </summary>
		public static void UploadSocialAvatar(Chain todo){
			todo.Todo(delegate {
				if(!isOldUser){

					byte[] textureBytes = Social.localUser.image.EncodeToJPG(75);
					
					Gamer.GamerVfs.Domain(GameStatic.CROSS_DOMAIN).SetKeyBinary("gamecenterThumb",textureBytes)
					.Catch(delegate(System.Exception e) {
						if (todo.todoCount > 3) {
							todo.DoNext();
						} else {
							todo.RetryIn(5);
						}
					})
					.Done(delegate(Done done) {
						string url = done.AsBundle().GetString("getURL",string.Empty);
						PLog.Log("thumb URL : "+url);
						todo.root.StoreData("thumbURL",url);
						todo.DoNext();
					});
				}else{
					todo.DoNext();
				}
			});
		}

		/// <summary>
		/// Patches the profile with the avatar URL, the Social user name and a language code.
		/// </summary>
		public static void UpdateUserProfile(Chain todo){
			todo.Todo(delegate {
				PLog.Log("start patching");
				Bundle userInfos = Bundle.CreateObject();
				PLog.Log("thumbURL "+(string)todo.root.GetStoredData("thumbURL"));
				userInfos["avatar"] = (string)todo.root.GetStoredData("thumbURL");

				PLog.Log("displayName "+Social.localUser.userName);
				userInfos["displayName"] = Social.localUser.userName;

				PLog.Log("lang "+SmartLocalization.LanguageManager.Instance.GetSupportedSystemLanguageCode());
				string lang = SmartLocalization.LanguageManager.Instance.GetSupportedSystemLanguageCode();
				// An empty supported system language code falls back to "en".
				if(lang==string.Empty){lang="en";}
				userInfos["lang"] = lang;

				PLog.Log("patching with : "+userInfos.ToJson());
				Gamer.Profile.Set(userInfos)
				.Catch(delegate(System.Exception e) {
					if (todo.todoCount > 3) {
						todo.DoNext();
					} else {
						todo.RetryIn(5);
					}
				})
				.Done(delegate(Done o) {
					todo.DoNext();
				});
			});
		}
		

		/// <summary>
		/// Stores whether the cross-domain "isFacebookUser" key is true; a missing key counts as
		/// false. LinkToFacebook reads the stored value.
		/// </summary>
		public static void DetectNewFacebookPlayer(Chain todo){
			todo.Todo(delegate {
				try{
					Gamer.Properties.Domain(GameStatic.CROSS_DOMAIN).GetKey("isFacebookUser").Catch(delegate(System.Exception e) {
						if (todo.todoCount > 3) {
							todo.Cut();
						} else {
							todo.RetryIn(5);
						}
					}).Done(delegate(Bundle bundle) {
						bool isFacebookUser = bundle.GetBool("isFacebookUser",false);
						todo.root.StoreData("isFacebookUser",isFacebookUser);
						todo.DoNext();
					});
				}catch(System.Exception ex){
					PLog.Log("error detect : "+ex.Message);
				}
			});
		}

		/// <summary>
		/// Cuts the chain if the Facebook SDK is not initialized, not logged in or has no token. It
		/// skips the link when the gamer is already flagged, and otherwise links the account,
		/// allowing only one retry.
		/// </summary>
		public static void LinkToFacebook(Chain todo){
			todo.Todo(delegate {
				PLog.Log("getting is facebool user");
				bool isFacebookUser = (bool)todo.root.GetStoredData("isFacebookUser");

				PLog.Log("isFacebookUser : "+isFacebookUser);
				if(!Facebook.Unity.FB.IsInitialized || !Facebook.Unity.FB.IsLoggedIn ||Facebook.Unity.AccessToken.CurrentAccessToken == null){
					todo.Cut();
				}else if(isFacebookUser){
					todo.DoNext();
				
				}else{
					var fbtoken = Facebook.Unity.AccessToken.CurrentAccessToken;
					var userId = fbtoken.UserId;
					var tokenString = fbtoken.TokenString;
					PLog.Log("FB userId : "+userId);
					PLog.Log("FB token : "+(string.IsNullOrEmpty(tokenString) ? "none" : "set"));
					Gamer.Account.Link(LoginNetwork.Facebook, userId, tokenString)
					.Catch(delegate(System.Exception e) {
						if (todo.todoCount > 1) {
							todo.Cut();
						} else {
							todo.RetryIn(5);
						}
					}).Done(delegate(Done o) {
						// The flag write is not awaited; the chain moves on right after the link
						// succeeds.
						Gamer.Properties.Domain(GameStatic.CROSS_DOMAIN).SetKey("isFacebookUser",new Bundle(true));
							todo.DoNext();
					});
				}
			});
		}


		/// <summary>
		/// Stops the previous gamer's loops before replacing Gamer, so only one pair of loops runs
		/// at a time. Both new loops report to Loop_ReceivedEvent, which only logs.
		/// </summary>
		static void PrepareEventLoop(Gamer newGamer){
			
			PLog.Log("LOGGED : "+ newGamer.GamerId);
			// A previous gamer's loops are stopped before replacing them.
			if (Gamer != null) {
				PLog.Log("Current gamer "+Gamer.GamerId+" has been dismissed");
				Loop.Stop();
				LoopCross.Stop();
			}

			Gamer = newGamer;
			
			PLog.Log("CotC logged : "+Gamer.GamerId);

			Loop = Gamer.StartEventLoop(string.Empty);
			Loop.ReceivedEvent += Loop_ReceivedEvent;
			
			LoopCross = Gamer.StartEventLoop(GameStatic.CROSS_DOMAIN);
			LoopCross.ReceivedEvent += Loop_ReceivedEvent;
			
		}
		
		static void Loop_ReceivedEvent (DomainEventLoop sender, EventLoopArgs e) {
			PLog.Log("Received event of type " + e.Message.Type + ": " + e.Message.ToJson());
			
		}
		
				
	}


    internal class FacebookUtil {
		
        /// <summary>
        /// Calls ActivateApp at once if the SDK is already initialized. Otherwise it initializes
        /// first, and a failed init retries after 8 until the attempt count exceeds 3, then cuts.
        /// </summary>
        public static Chain InitFacebook(Chain todo){
            todo.Todo(delegate {
				PLog.Log("FB.IsInitialized : "+Facebook.Unity.FB.IsInitialized);
                if(Facebook.Unity.FB.IsInitialized){
                    Facebook.Unity.FB.ActivateApp();
                    todo.DoNext();
                }else{
				PLog.Log("calling FB init !! ; ");
                Facebook.Unity.FB.Init(()=>{
						
						PLog.Log("inited : FB.IsInitialized : "+Facebook.Unity.FB.IsInitialized);
                        if(Facebook.Unity.FB.IsInitialized){
                            Facebook.Unity.FB.ActivateApp();
                            todo.DoNext();
                        }else{
                            if(todo.todoCount > 3){
                                todo.Cut();
                            }else{
                                todo.RetryIn(8);
                            }
                        }
                        
                    });
                }
            });
            return todo;
        }
		

        /// <summary>
        /// Asks for read permissions. An SDK error cuts the chain with that error, and a finished
        /// login that is not logged in cuts with "not logged". On success it connects achievements
        /// before moving on.
        /// </summary>
        public static Chain Login(Chain todo){
			
            todo.Todo(delegate{
                List<string> permissions = new List<string>() {"public_profile","email","user_friends"};
                Facebook.Unity.FB.LogInWithReadPermissions(permissions,result => {
                    if (result.Error != null) {
                        todo.Cut(result.Error);
                    } else if(!Facebook.Unity.FB.IsLoggedIn) {
                        todo.Cut("not logged");
                    }
                    else {
					
                        AchievmentManager.ConnectToFacebook();
						
                        todo.DoNext();
					
                    }
                });
			});
            return todo;
        }

		/// <summary>
		/// Collects every page of /me/friends, then registers them as Facebook friends on the cross
		/// domain. The outcome is forwarded into the returned promise; a failure in the Graph
		/// request posts a FailedSocialRequest error instead.
		/// </summary>
		static CotcSdk.Promise<SocialNetworkFriendResponse > FetchFriends(Gamer gamer, bool automatching = true) {
			Promise<SocialNetworkFriendResponse > task = new Promise<SocialNetworkFriendResponse >();
			DoFacebookRequestWithPagination("/me/friends", Facebook.Unity.HttpMethod.GET).Then(delegate(List<SocialNetworkFriend> result) {
				PLog.Log(" >> pagination completed"); 
				PLog.Log("result : "+result);
				PLog.Log("TotalFriendsToAdd : "+result.Count); 
				
				gamer.Community.Domain(GameStatic.CROSS_DOMAIN).ListNetworkFriends(LoginNetwork.Facebook, result, automatching).Catch(delegate(System.Exception e) {
					PLog.Log("ListNetworkFriends ERROR "+e.Message); 
				}).ForwardTo(task);
				
			}).Catch(delegate(System.Exception ex) {
				PLog.Log("CotC fetch FB fail : "+ex.Message); 
				task.PostResult(ErrorCode.FailedSocialRequest, "Facebook request failed");
						
			});
			return task;
		}
		
		/// <summary>
		/// Freezes game time (timeScale 0) while the game is hidden and restores it to 1 when
		/// shown.
		/// </summary>
		static void OnHideUnity(bool isGameShown) {
			if (!isGameShown)
			{
				Time.timeScale = 0;
				
			} else {
				Time.timeScale = 1;
			}
		}
		
		/// <summary>
		/// Runs the Facebook friend import for the current CotC gamer; any failure cuts the chain
		/// without retrying.
		/// </summary>
		public static Chain FetchFriends(Chain todo){
			todo.Todo(delegate {
				PLog.Log("--- START Fetch FB FRIENDS ----"); 

				FetchFriends(ClanOfTheCloudUtil.Gamer,true).Catch(delegate(System.Exception e) {
					PLog.Log("fetch error : "+e.Message); 
					todo.Cut();

				}).Done(delegate(SocialNetworkFriendResponse o) {
					PLog.Log("fetch completed"); 
					todo.DoNext();
				});
					
			
				
			});
			return todo;
		}
		
		/// <summary>
		/// Starts the first Graph call; the overload below gathers each page into one new list and
		/// settles the promise.
		/// </summary>
		static Promise<List<SocialNetworkFriend> > DoFacebookRequestWithPagination(string query, Facebook.Unity.HttpMethod method) {
			PLog.Log("call FB api : "+query);
			Promise<List<SocialNetworkFriend> > task = new Promise<List<SocialNetworkFriend> >();
			Facebook.Unity.FB.API(query, method, delegate(Facebook.Unity.IGraphResult result) {
				PLog.Log("Api resulted"); 
				DoFacebookRequestWithPagination(task, result, new List<SocialNetworkFriend>());

			});
			return task;
		}
		
		/// <summary>
		/// Handles one Graph page and requests the next, appending each friend to the shared list.
		/// For example, pages of 25, 25 and 10 friends, where only the first two have paging.next,
		/// post a list of 60 after the third call.
		/// </summary>
		static void DoFacebookRequestWithPagination(Promise<List<SocialNetworkFriend> > task, Facebook.Unity.IGraphResult result, List<SocialNetworkFriend> addDataTo) {
			if(result.Error != null) {
				PLog.Log("RESULT ERROR "+result.Error.ToString());
				CotcSdk.Common.LogWarning("Error in facebook request: "+result.Error.ToString());
				task.PostResult(ErrorCode.FailedSocialRequest, "Facebook/ Network #1");
				return;
			}
			
			try {
				Bundle bundle = Bundle.FromJson(result.RawResult);
				List<Bundle> data = bundle["data"].AsArray();
				PLog.Log("Friends found : "+data.Count); 
				foreach (Bundle friend in data) {
					PLog.Log("Add FB friend id : "+(string)friend["id"]); 
					PLog.Log("Add FB friend first_name : "+(string)friend["first_name"]); 
					PLog.Log("Add FB friend last_name : "+(string)friend["last_name"]); 
					PLog.Log("Add FB friend name : "+(string)friend["name"]); 
					
					// create a new CotcSdk.SocialNetworkFriend
					addDataTo.Add(new SocialNetworkFriend((string)friend["id"], (string)friend["first_name"], (string)friend["last_name"], (string)friend["name"]));
					
					
					
				}
				
				string nextUrl = null;
				PLog.Log("detect next URL");
				if(bundle.Has("paging") && bundle["paging"].Has("next")) {
					PLog.Log("next url detected");
					nextUrl = (string)bundle["paging"]["next"];
				}

				PLog.Log("end of next url detection");
				
				// Ends on the last page or on an empty page, even if that empty page still reports
				// a next URL.
				if(data.Count == 0 || nextUrl == null) {
					PLog.Log("posting result count : "+addDataTo.Count); 
					task.PostResult(addDataTo);
					return;
				}else{
					PLog.Log("loading next page "); 
				}

				Facebook.Unity.FB.API(nextUrl, Facebook.Unity.HttpMethod.GET, delegate(Facebook.Unity.IGraphResult res) {
					DoFacebookRequestWithPagination(task, res, addDataTo);
				});
			
			} catch (System.Exception ex) {
				PLog.Log("ERROR 2 "+ex.ToString()); 
				CotcSdk.Common.LogError("Error decoding FB data: "+ex.ToString());
				// A parse or cast error on any page fails the whole request; friends gathered from
				// earlier pages are not posted.
				task.PostResult(ErrorCode.FailedSocialRequest, "Decoding facebook data: "+ex.Message);
			}
		}

	}

	internal class GameCenterUtil{
		/// <summary>
		/// Authenticates the local Game Center user and stores "loginInfo" for
		/// ClanOfTheCloudUtil.Login, with an empty token. The login step does not read
		/// "gameCenterName". A failed authentication cuts the chain with no retry.
		/// </summary>
		public static Chain Login(Chain todo){
			todo.Todo(delegate {
				Social.localUser.Authenticate(success => {
					if (success) {
						Dictionary<string,object> loginInfo = new Dictionary<string,object>();
						loginInfo["network"]=LoginNetwork.GameCenter;
						loginInfo["userID"]=Social.localUser.id;
						loginInfo["token"] = string.Empty;
						loginInfo["gameCenterName"]=Social.localUser.userName;
						todo.root.StoreData("loginInfo",loginInfo);
						// ready to login on server
							todo.DoNext();
						
					} else {
						todo.Cut();
					}
				});
			});
			
			return todo;
		}

		/// <summary>
		/// Always stores "networkFriends". Old players get an empty list, so FetchFriends sends
		/// nothing. For new players it loads the friends, with empty first and last names, retrying
		/// after 10 until the attempt count exceeds 3.
		/// </summary>
		public static void GetFriendsList(Chain todo){
			todo.Todo(delegate {
				Dictionary<string,object> result = new Dictionary<string,object>();
				List<SocialNetworkFriend> friends = new List<SocialNetworkFriend>();
				
				result["network"] = LoginNetwork.GameCenter;
				
				if(ClanOfTheCloudUtil.isOldUser){
					result["friends"] = friends;
					todo.root.StoreData("networkFriends",result);
					todo.DoNext();
				}else{
					Social.localUser.LoadFriends(delegate (bool ok){
						if(ok){
							PLog.Log("game center friends loaded  : "+Social.localUser.friends.Length);
							foreach(var p in Social.localUser.friends){
								PLog.Log("friend : " + p.userName+" "+p.id);
								friends.Add(new SocialNetworkFriend(p.id,string.Empty,string.Empty,p.userName));
							}
							result["friends"]=friends;
							
							todo.root.StoreData("networkFriends",result);
							todo.DoNext();
						}else{
							if(todo.todoCount > 3){
								todo.Cut();
							}else{
								todo.RetryIn(10);
							}
						}
					});
				}
			});
		}

	}
}
