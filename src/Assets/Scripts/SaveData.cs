/*
 * Stores global settings and per-save-slot game progress. Audio, fullscreen and zoom settings
 * always go to PlayerPrefs and are saved as soon as they change. Per-slot values use keys of the
 * form "{slot}-name", for example "2-dayNumber" for slot 2. The usePlayerPrefs check sends them to
 * PlayerPrefs on mobile platforms and to the shared saveDict store everywhere else. Getters that
 * find no key write a default back, without saving, so later reads see a stored value. Per-slot
 * setters only stage values: finishSave, or any other call that saves the same backend, commits
 * them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SaveData {
    /// <summary>
    /// Backing field for the store used off mobile. It is static, so every caller in the program
    /// shares one instance.
    /// </summary>
    protected static SaveDict _saveDict = null;
	/// <summary>
	/// Builds the store on first access and returns that same instance afterwards. Values staged
	/// with SetInt, SetString or SetFloat therefore stay in this one object until its Save is
	/// called.
	/// </summary>
	public static SaveDict saveDict {
		get {
			if(_saveDict == null)
				_saveDict = new SaveDict();
			return _saveDict;
		}
	}

  	/// <summary>
  	/// Chooses the backend for per-slot data. This is read on every call instead of being cached,
  	/// and it is true only when Application.isMobilePlatform reports a mobile platform.
  	/// </summary>
  	public static bool usePlayerPrefs {
        get {
    		return Application.isMobilePlatform;
    	}
    }
 
	/// <summary>
	/// The first call finds no key, so it stores 1.0 and saves at once. Later calls return whatever
	/// setMusicVolume last stored.
	/// </summary>
	public static float getMusicVolume() {
    	if(PlayerPrefs.HasKey("musicVolume")) {
    		return PlayerPrefs.GetFloat("musicVolume");
    	} else {
    		PlayerPrefs.SetFloat("musicVolume", 1.0f);
    		PlayerPrefs.Save();
    		return 1.0f;
    	}
    }
    /// <summary>
    /// Saves immediately, unlike the per-slot setters. On mobile, this PlayerPrefs.Save also
    /// commits any per-slot values staged in PlayerPrefs but not yet saved.
    /// </summary>
    public static void setMusicVolume(float newVolume) {
    	PlayerPrefs.SetFloat("musicVolume", newVolume);
    	PlayerPrefs.Save();
    }
    /// <summary>
    /// Same pattern as the music volume under its own key: a missing value becomes 1.0 and is
    /// saved.
    /// </summary>
    public static float getSfxVolume() {
    	if(PlayerPrefs.HasKey("sfxVolume")) {
    		return PlayerPrefs.GetFloat("sfxVolume");
    	} else {
    		PlayerPrefs.SetFloat("sfxVolume", 1.0f);
    		PlayerPrefs.Save();
    		return 1.0f;
    	}
    }
    /// <summary>
    /// Saves immediately. The new value is stored as given, with no clamping.
    /// </summary>
    public static void setSfxVolume(float newVolume) {
    	PlayerPrefs.SetFloat("sfxVolume", newVolume);
        PlayerPrefs.Save();
    }

	/// <summary>
	/// Stored as an int because PlayerPrefs has no bool type. Any nonzero value reads as true. A
	/// missing key is stored as 0, so the first answer is false.
	/// </summary>
	public static bool isFullscreen() {
    	if(PlayerPrefs.HasKey("fullscreen")) {
    		return PlayerPrefs.GetInt("fullscreen") != 0;
    	} else {
    		PlayerPrefs.SetInt("fullscreen", 0);
    		PlayerPrefs.Save();
    		return false;
    	}
    }
    
	/// <summary>
	/// Encodes true as 1 and false as 0, matching the nonzero check in isFullscreen.
	/// </summary>
	public static void setFullscreen(bool fullscreen) {
    	PlayerPrefs.SetInt("fullscreen", fullscreen ? 1 : 0);
    	PlayerPrefs.Save();
    }

    /// <summary>
    /// A missing key is stored and saved as 3, which is also returned on that first call. There is
    /// no range check on read.
    /// </summary>
    public static int windowZoomLevel() {
        if(PlayerPrefs.HasKey("windowZoomLevel")) {
            return PlayerPrefs.GetInt("windowZoomLevel");
        } else {
            PlayerPrefs.SetInt("windowZoomLevel", 3);
            PlayerPrefs.Save();
            return 3;
        }
    }
    /// <summary>
    /// Stores the level as given and saves at once. Any int passes through unchanged.
    /// </summary>
    public static void setWindowZoomLevel(int level) {
        PlayerPrefs.SetInt("windowZoomLevel", level);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Does nothing on mobile platforms. Elsewhere it hands the whole string to
    /// saveDict.overwriteData and then saves the store right away.
    /// </summary>
    public static void replaceData(string newData) {
        if(!usePlayerPrefs) {
            saveDict.overwriteData(newData);
            saveDict.Save();
        }
    }

	/// <summary>
	/// The two backends delete differently. For PlayerPrefs, each per-slot key is removed by name,
	/// so a new per-slot key added in this class must also be listed here or it will survive
	/// deletion. For saveDict, removal works by key prefix instead.
	/// </summary>
	public static void deleteData(int saveIndex) {
		if(usePlayerPrefs) {

			PlayerPrefs.DeleteKey(string.Format("{0}-sequenceTriggers", saveIndex));
			PlayerPrefs.DeleteKey(string.Format("{0}-dayNumber", saveIndex));
			PlayerPrefs.DeleteKey(string.Format("{0}-currentWorld", saveIndex));
			PlayerPrefs.DeleteKey(string.Format("{0}-currentLevel", saveIndex));
			PlayerPrefs.DeleteKey(string.Format("{0}-earnedSpells", saveIndex));
			PlayerPrefs.DeleteKey(string.Format("{0}-currentSpells", saveIndex));
			PlayerPrefs.DeleteKey(string.Format("{0}-currentMoney", saveIndex));
			
			// player stats
			PlayerPrefs.DeleteKey(string.Format("{0}-baseMaxHp", saveIndex));
			PlayerPrefs.DeleteKey(string.Format("{0}-baseMaxMp", saveIndex));
			PlayerPrefs.DeleteKey(string.Format("{0}-baseRockPower", saveIndex));
			PlayerPrefs.DeleteKey(string.Format("{0}-basePaperPower", saveIndex));
			PlayerPrefs.DeleteKey(string.Format("{0}-baseScissorsPower", saveIndex));
			PlayerPrefs.DeleteKey(string.Format("{0}-extraBaseCards", saveIndex));

            // stored player stats
            PlayerPrefs.DeleteKey(string.Format("{0}-moneyAtStartOfDay", saveIndex));
            
            // external stats
            PlayerPrefs.DeleteKey(string.Format("{0}-totalPlayTime", saveIndex));
            PlayerPrefs.DeleteKey(string.Format("{0}-numDuelsWon", saveIndex));
            PlayerPrefs.DeleteKey(string.Format("{0}-numDuelsLost", saveIndex));
            PlayerPrefs.DeleteKey(string.Format("{0}-karmaGained", saveIndex));
            PlayerPrefs.DeleteKey(string.Format("{0}-totalProfit", saveIndex));
            PlayerPrefs.DeleteKey(string.Format("{0}-liesTold", saveIndex));

			// The in-use marker is set to 0 rather than deleted. isSlotInUse returns false for
			// both a 0 and a missing key, so either way the slot reads as free.
			PlayerPrefs.SetInt(string.Format("{0}-slotInUse", saveIndex), 0);


			// A single save after all deletions commits them together, along with any other
			// PlayerPrefs values that were staged but not yet saved.
			PlayerPrefs.Save();
		} else {
			// The trailing dash in the prefix matters. For slot 1 the prefix is "1-", which
			// matches "1-dayNumber" but not "11-dayNumber", so slot 11 is left untouched.
			saveDict.deleteDataStartingWith(string.Format("{0}-", saveIndex));
			// Saving here also commits anything staged in saveDict for other slots.
			saveDict.Save();
		}
	}

	/// <summary>
	/// Unlike the other getters, this one never writes a default. A slot counts as in use only when
	/// its marker exists and is nonzero.
	/// </summary>
	public static bool isSlotInUse(int saveIndex) {
		if(usePlayerPrefs) {
			if(PlayerPrefs.HasKey(string.Format("{0}-slotInUse", saveIndex))) {
				return PlayerPrefs.GetInt(string.Format("{0}-slotInUse", saveIndex)) != 0;
			} else {
				return false;
			}
		} else {
			if(saveDict.HasKey(string.Format("{0}-slotInUse", saveIndex))) {
				return saveDict.GetInt(string.Format("{0}-slotInUse", saveIndex)) != 0;
			} else {
				return false;
			}
		}
	}

	/// <summary>
	/// Marks the slot as in use with the value 1 and saves at once. This also flushes any values
	/// staged earlier in the same backend.
	/// </summary>
	public static void justStartedGame(int saveIndex) {
		if(usePlayerPrefs) { 
			PlayerPrefs.SetInt(string.Format("{0}-slotInUse", saveIndex), 1);
			PlayerPrefs.Save();
		} else {
			saveDict.SetInt(string.Format("{0}-slotInUse", saveIndex), 1);
			saveDict.Save();
		}
	}

    
    /// <summary>
    /// The set is kept as a single string through GlobalFuncs.setToStringList and stringListToSet.
    /// Changing the returned set does not change the stored string, so callers must pass it back
    /// through setSequenceTriggers.
    /// </summary>
    public static HashSet<string> getSequenceTriggers(int saveIndex) {
        if (usePlayerPrefs) {
            if (PlayerPrefs.HasKey (string.Format ("{0}-sequenceTriggers", saveIndex))) {
                return GlobalFuncs.stringListToSet (PlayerPrefs.GetString (string.Format ("{0}-sequenceTriggers", saveIndex)));
            } else {
                // No key yet: the serialized empty set is stored without saving, and an empty set
                // is returned.
                HashSet<string> emptyTriggers = new HashSet<string> ();
                string curTriggers = GlobalFuncs.setToStringList (emptyTriggers);
                PlayerPrefs.SetString (string.Format ("{0}-sequenceTriggers", saveIndex), curTriggers);
                return emptyTriggers;
            }
        } else {
            if (saveDict.HasKey (string.Format ("{0}-sequenceTriggers", saveIndex))) {
                return GlobalFuncs.stringListToSet (saveDict.GetString (string.Format ("{0}-sequenceTriggers", saveIndex)));
            } else {
                HashSet<string> emptyTriggers = new HashSet<string> ();
                string curTriggers = GlobalFuncs.setToStringList (emptyTriggers);
                saveDict.SetString (string.Format ("{0}-sequenceTriggers", saveIndex), curTriggers);
                return emptyTriggers;
            }
        }
	}
	/// <summary>
	/// Serializes and stages the set only. Nothing is persisted until finishSave or another saving
	/// call runs.
	/// </summary>
	public static void setSequenceTriggers(int saveIndex, HashSet<string> setToSave) {
		if(usePlayerPrefs) {
			string curTriggers = GlobalFuncs.setToStringList(setToSave);
			PlayerPrefs.SetString(string.Format("{0}-sequenceTriggers", saveIndex), curTriggers);
		} else {
			string curTriggers = GlobalFuncs.setToStringList(setToSave);
			saveDict.SetString(string.Format("{0}-sequenceTriggers", saveIndex), curTriggers);
		}
	}

	/// <summary>
	/// Uses the same string round-trip and missing-key handling as getSequenceTriggers, but under
	/// the earnedSpells key.
	/// </summary>
	public static HashSet<string> getEarnedSpells(int saveIndex) {
		if(usePlayerPrefs) { 
			if(PlayerPrefs.HasKey(string.Format("{0}-earnedSpells", saveIndex))) {
                return GlobalFuncs.stringListToSet(PlayerPrefs.GetString(string.Format("{0}-earnedSpells", saveIndex)));
			} else {
				HashSet<string> emptySpells = new HashSet<string>();
				string curSpells = GlobalFuncs.setToStringList(emptySpells);
				PlayerPrefs.SetString(string.Format("{0}-earnedSpells", saveIndex), curSpells);
				return emptySpells;
			}
		} else {
			if(saveDict.HasKey(string.Format("{0}-earnedSpells", saveIndex))) {
                return GlobalFuncs.stringListToSet(saveDict.GetString(string.Format("{0}-earnedSpells", saveIndex)));
			} else {
				HashSet<string> emptySpells = new HashSet<string>();
				string curSpells = GlobalFuncs.setToStringList(emptySpells);
				saveDict.SetString(string.Format("{0}-earnedSpells", saveIndex), curSpells);
				return emptySpells;
			}

		}
	}
	/// <summary>
	/// Stages the serialized set without saving.
	/// </summary>
	public static void setEarnedSpells(int saveIndex, HashSet<string> setToSave) {
		if(usePlayerPrefs) {
			string curSpells = GlobalFuncs.setToStringList(setToSave);
			PlayerPrefs.SetString(string.Format("{0}-earnedSpells", saveIndex), curSpells);
		} else {
			string curSpells = GlobalFuncs.setToStringList(setToSave);
			saveDict.SetString(string.Format("{0}-earnedSpells", saveIndex), curSpells);
		}
	}

	/// <summary>
	/// Read as a List through stringListToList, unlike the set-based getters above.
	/// </summary>
	public static List<string> getCurrentSpells(int saveIndex) {
		if(usePlayerPrefs) { 
			if(PlayerPrefs.HasKey(string.Format("{0}-currentSpells", saveIndex))) {
                return GlobalFuncs.stringListToList(PlayerPrefs.GetString(string.Format("{0}-currentSpells", saveIndex)));
			} else {
				// No key yet: the empty string is stored directly instead of serializing an empty
				// list, and a new empty list is returned.
				List<string> setSpells = new List<string>();
				string curSpells = String.Empty;
				PlayerPrefs.SetString(string.Format("{0}-currentSpells", saveIndex), curSpells);
				return setSpells;
			}
		} else {
			if(saveDict.HasKey(string.Format("{0}-currentSpells", saveIndex))) {
                return GlobalFuncs.stringListToList(saveDict.GetString(string.Format("{0}-currentSpells", saveIndex)));
			} else {
				List<string> setSpells = new List<string>();
				string curSpells = String.Empty;
				saveDict.SetString(string.Format("{0}-currentSpells", saveIndex), curSpells);
				return setSpells;
			}
		}
	}
	/// <summary>
	/// Serializes with listToStringList, the list counterpart of the set serializer, and stages the
	/// result without saving.
	/// </summary>
	public static void setCurrentSpells(int saveIndex, List<string> listToSave) {
		if(usePlayerPrefs) {
			string curSpells = GlobalFuncs.listToStringList(listToSave);
			PlayerPrefs.SetString(string.Format("{0}-currentSpells", saveIndex), curSpells);
		} else {
			string curSpells = GlobalFuncs.listToStringList(listToSave);
			saveDict.SetString(string.Format("{0}-currentSpells", saveIndex), curSpells);
		}
	}

	/// <summary>
	/// Stages only; finishSave commits it.
	/// </summary>
	public static void setDayNumber(int saveIndex, int dayNumber) {
		if(usePlayerPrefs) {
			PlayerPrefs.SetInt(string.Format("{0}-dayNumber", saveIndex), dayNumber);
		} else {
			saveDict.SetInt(string.Format("{0}-dayNumber", saveIndex), dayNumber);
		}
	}
	/// <summary>
	/// A missing day number is stored as 0, unsaved, and 0 is returned.
	/// </summary>
	public static int getDayNumber(int saveIndex) {
		if(usePlayerPrefs) {
			if(PlayerPrefs.HasKey(string.Format("{0}-dayNumber", saveIndex))) {
				return PlayerPrefs.GetInt(string.Format("{0}-dayNumber", saveIndex));
			} else {
				PlayerPrefs.SetInt(string.Format("{0}-dayNumber", saveIndex), 0);
				return 0;
			}
		} else {
			if(saveDict.HasKey(string.Format("{0}-dayNumber", saveIndex))) {
				return saveDict.GetInt(string.Format("{0}-dayNumber", saveIndex));
			} else {
				saveDict.SetInt(string.Format("{0}-dayNumber", saveIndex), 0);
				return 0;
			}
		}
	}
	
	/// <summary>
	/// Stages the snapshot value without saving.
	/// </summary>
	public static void setMoneyAtStartOfDay(int saveIndex, int moneyAtStartOfDay) {
            if(usePlayerPrefs) {
            PlayerPrefs.SetInt(string.Format("{0}-moneyAtStartOfDay", saveIndex), moneyAtStartOfDay);
            } else {
            saveDict.SetInt(string.Format("{0}-moneyAtStartOfDay", saveIndex), moneyAtStartOfDay);
            }
    }
    /// <summary>
    /// When no snapshot exists, it falls back to the slot's current money. For example, with
    /// currentMoney at 50 and no snapshot, it stores 50 and returns 50. If currentMoney is missing
    /// too, getCurrentMoney first stores 0 for it, and the snapshot then becomes 0 as well.
    /// </summary>
    public static int getMoneyAtStartOfDay(int saveIndex) {
            if(usePlayerPrefs) {
            if (PlayerPrefs.HasKey(string.Format ("{0}-moneyAtStartOfDay", saveIndex))) {
                return PlayerPrefs.GetInt (string.Format ("{0}-moneyAtStartOfDay", saveIndex));
            } else {
                int curMoney = getCurrentMoney(saveIndex);
                PlayerPrefs.SetInt (string.Format ("{0}-moneyAtStartOfDay", saveIndex), curMoney);
                return curMoney;
            }
        } else {
            if(saveDict.HasKey(string.Format("{0}-moneyAtStartOfDay", saveIndex))) {
                return saveDict.GetInt(string.Format("{0}-moneyAtStartOfDay", saveIndex));
            } else {
                int curMoney = getCurrentMoney(saveIndex);
                saveDict.SetInt(string.Format("{0}-moneyAtStartOfDay", saveIndex), curMoney);
                return curMoney;
			}
    	}
	}

	/// <summary>
	/// Play time is the only per-slot value stored as a float.
	/// </summary>
	public static void setTotalPlayTime(int saveIndex, float totalPlayTime) {
		if(usePlayerPrefs) {
			PlayerPrefs.SetFloat(string.Format("{0}-totalPlayTime", saveIndex), totalPlayTime);
		} else {
			saveDict.SetFloat(string.Format("{0}-totalPlayTime", saveIndex), totalPlayTime);
		}
	}
	/// <summary>
	/// A missing play time is stored as 0 without saving, and 0 is returned.
	/// </summary>
	public static float getTotalPlayTime(int saveIndex) {
		if(usePlayerPrefs) {
			if(PlayerPrefs.HasKey(string.Format("{0}-totalPlayTime", saveIndex))) {
				return PlayerPrefs.GetFloat(string.Format("{0}-totalPlayTime", saveIndex));
			} else {
				PlayerPrefs.SetFloat(string.Format("{0}-totalPlayTime", saveIndex), 0);
				return 0;
			}
		} else {
			if(saveDict.HasKey(string.Format("{0}-totalPlayTime", saveIndex))) {
				return saveDict.GetFloat(string.Format("{0}-totalPlayTime", saveIndex));
			} else {
				saveDict.SetFloat(string.Format("{0}-totalPlayTime", saveIndex), 0);
				return 0;
			}
		}
	}

	/// <summary>
	/// Stages the count; finishSave commits it.
	/// </summary>
	public static void setNumDuelsWon(int saveIndex, int numDuelsWon) {
		if(usePlayerPrefs) {
			PlayerPrefs.SetInt(string.Format("{0}-numDuelsWon", saveIndex), numDuelsWon);
		} else {
			saveDict.SetInt(string.Format("{0}-numDuelsWon", saveIndex), numDuelsWon);
		}
	}
	/// <summary>
	/// Counter getters all default to 0, store that default without saving, and return it.
	/// </summary>
	public static int getNumDuelsWon(int saveIndex) {
		if(usePlayerPrefs) {
			if(PlayerPrefs.HasKey(string.Format("{0}-numDuelsWon", saveIndex))) {
				return PlayerPrefs.GetInt(string.Format("{0}-numDuelsWon", saveIndex));
			} else {
				PlayerPrefs.SetInt(string.Format("{0}-numDuelsWon", saveIndex), 0);
				return 0;
			}
		} else {
			if(saveDict.HasKey(string.Format("{0}-numDuelsWon", saveIndex))) {
				return saveDict.GetInt(string.Format("{0}-numDuelsWon", saveIndex));
			} else {
				saveDict.SetInt(string.Format("{0}-numDuelsWon", saveIndex), 0);
				return 0;
			}
		}
	}

	/// <summary>
	/// Stages the count without saving.
	/// </summary>
	public static void setNumDuelsLost(int saveIndex, int numDuelsLost) {
		if(usePlayerPrefs) {
			PlayerPrefs.SetInt(string.Format("{0}-numDuelsLost", saveIndex), numDuelsLost);
		} else {
			saveDict.SetInt(string.Format("{0}-numDuelsLost", saveIndex), numDuelsLost);
		}
	}
	/// <summary>
	/// Missing key: stores and returns 0, unsaved.
	/// </summary>
	public static int getNumDuelsLost(int saveIndex) {
		if(usePlayerPrefs) {
			if(PlayerPrefs.HasKey(string.Format("{0}-numDuelsLost", saveIndex))) {
				return PlayerPrefs.GetInt(string.Format("{0}-numDuelsLost", saveIndex));
			} else {
				PlayerPrefs.SetInt(string.Format("{0}-numDuelsLost", saveIndex), 0);
				return 0;
			}
		} else {
			if(saveDict.HasKey(string.Format("{0}-numDuelsLost", saveIndex))) {
				return saveDict.GetInt(string.Format("{0}-numDuelsLost", saveIndex));
			} else {
				saveDict.SetInt(string.Format("{0}-numDuelsLost", saveIndex), 0);
				return 0;
			}
		}
	}

	/// <summary>
	/// Stages the value without saving. No bounds are applied, so negative values are kept as
	/// given.
	/// </summary>
	public static void setKarmaGained(int saveIndex, int karmaGained) {
		if(usePlayerPrefs) {
			PlayerPrefs.SetInt(string.Format("{0}-karmaGained", saveIndex), karmaGained);
		} else {
			saveDict.SetInt(string.Format("{0}-karmaGained", saveIndex), karmaGained);
		}
	}
	/// <summary>
	/// Missing key: stores and returns 0, unsaved.
	/// </summary>
	public static int getKarmaGained(int saveIndex) {
		if(usePlayerPrefs) {
			if(PlayerPrefs.HasKey(string.Format("{0}-karmaGained", saveIndex))) {
				return PlayerPrefs.GetInt(string.Format("{0}-karmaGained", saveIndex));
			} else {
				PlayerPrefs.SetInt(string.Format("{0}-karmaGained", saveIndex), 0);
				return 0;
			}
		} else {
			if(saveDict.HasKey(string.Format("{0}-karmaGained", saveIndex))) {
				return saveDict.GetInt(string.Format("{0}-karmaGained", saveIndex));
			} else {
				saveDict.SetInt(string.Format("{0}-karmaGained", saveIndex), 0);
				return 0;
			}		
		}
	}

	/// <summary>
	/// Stages the value without saving. No sign check is made.
	/// </summary>
	public static void setTotalProfit(int saveIndex, int totalProfit) {
		if(usePlayerPrefs) {
			PlayerPrefs.SetInt(string.Format("{0}-totalProfit", saveIndex), totalProfit);
		} else {
			saveDict.SetInt(string.Format("{0}-totalProfit", saveIndex), totalProfit);
		}
	}
	/// <summary>
	/// Missing key: stores and returns 0, unsaved.
	/// </summary>
	public static int getTotalProfit(int saveIndex) {
		if(usePlayerPrefs) {
			if(PlayerPrefs.HasKey(string.Format("{0}-totalProfit", saveIndex))) {
				return PlayerPrefs.GetInt(string.Format("{0}-totalProfit", saveIndex));
			} else {
				PlayerPrefs.SetInt(string.Format("{0}-totalProfit", saveIndex), 0);
				return 0;
			}
		} else {
			if(saveDict.HasKey(string.Format("{0}-totalProfit", saveIndex))) {
				return saveDict.GetInt(string.Format("{0}-totalProfit", saveIndex));
			} else {
				saveDict.SetInt(string.Format("{0}-totalProfit", saveIndex), 0);
				return 0;
			}
		}
	}

	/// <summary>
	/// Stages the count without saving.
	/// </summary>
	public static void setLiesTold(int saveIndex, int liesTold) {
		if(usePlayerPrefs) {
			PlayerPrefs.SetInt(string.Format("{0}-liesTold", saveIndex), liesTold);
		} else {
			saveDict.SetInt(string.Format("{0}-liesTold", saveIndex), liesTold);
		}
	}
	/// <summary>
	/// Missing key: stores and returns 0, unsaved.
	/// </summary>
	public static int getLiesTold(int saveIndex) {
		if(usePlayerPrefs) {
			if(PlayerPrefs.HasKey(string.Format("{0}-liesTold", saveIndex))) {
				return PlayerPrefs.GetInt(string.Format("{0}-liesTold", saveIndex));
			} else {
				PlayerPrefs.SetInt(string.Format("{0}-liesTold", saveIndex), 0);
				return 0;
			}		
		} else {
			if(saveDict.HasKey(string.Format("{0}-liesTold", saveIndex))) {
				return saveDict.GetInt(string.Format("{0}-liesTold", saveIndex));
			} else {
				saveDict.SetInt(string.Format("{0}-liesTold", saveIndex), 0);
				return 0;
			}	
		}
	}

	/// <summary>
	/// Stages the amount without saving. Note that getMoneyAtStartOfDay reads this key when its own
	/// snapshot is missing.
	/// </summary>
	public static void setCurrentMoney(int saveIndex, int currentMoney) {
		if(usePlayerPrefs) {
			PlayerPrefs.SetInt(string.Format("{0}-currentMoney", saveIndex), currentMoney);
		} else {
			saveDict.SetInt(string.Format("{0}-currentMoney", saveIndex), currentMoney);
		}
	}
	/// <summary>
	/// Missing key: stores 0 without saving and returns 0. When getMoneyAtStartOfDay falls back
	/// here, that 0 also becomes the snapshot value.
	/// </summary>
	public static int getCurrentMoney(int saveIndex) {
		if(usePlayerPrefs) {
			if(PlayerPrefs.HasKey(string.Format("{0}-currentMoney", saveIndex))) {
				return PlayerPrefs.GetInt(string.Format("{0}-currentMoney", saveIndex));
			} else {
				PlayerPrefs.SetInt(string.Format("{0}-currentMoney", saveIndex), 0);
				return 0;
			}
		} else {
			if(saveDict.HasKey(string.Format("{0}-currentMoney", saveIndex))) {
				return saveDict.GetInt(string.Format("{0}-currentMoney", saveIndex));
			} else {
				saveDict.SetInt(string.Format("{0}-currentMoney", saveIndex), 0);
				return 0;
			}
		}
	}

	/// <summary>
	/// Stores the world name as given, without saving.
	/// </summary>
	public static void setCurrentWorld(int saveIndex, string currentWorld) {
		if(usePlayerPrefs) {
			PlayerPrefs.SetString(string.Format("{0}-currentWorld", saveIndex), currentWorld);
		} else {
			saveDict.SetString(string.Format("{0}-currentWorld", saveIndex), currentWorld);
		}
	}
	/// <summary>
	/// A missing world is stored as "Start" without saving, and "Start" is returned.
	/// </summary>
	public static string getCurrentWorld(int saveIndex) {
		if(usePlayerPrefs) {
			if(PlayerPrefs.HasKey(string.Format("{0}-currentWorld", saveIndex))) {
				return PlayerPrefs.GetString(string.Format("{0}-currentWorld", saveIndex));
			} else {
				PlayerPrefs.SetString(string.Format("{0}-currentWorld", saveIndex), "Start");
				return "Start";
			}
		} else {
			if(saveDict.HasKey(string.Format("{0}-currentWorld", saveIndex))) {
				return saveDict.GetString(string.Format("{0}-currentWorld", saveIndex));
			} else {
				saveDict.SetString(string.Format("{0}-currentWorld", saveIndex), "Start");
				return "Start";
			}
		}
	}

	/// <summary>
	/// Stages the level without saving.
	/// </summary>
	public static void setCurrentLevel(int saveIndex, int currentLevel) {
		if(usePlayerPrefs) {
			PlayerPrefs.SetInt(string.Format("{0}-currentLevel", saveIndex), currentLevel);
		} else {
			saveDict.SetInt(string.Format("{0}-currentLevel", saveIndex), currentLevel);
		}
	}
	/// <summary>
	/// Missing key: stores and returns 0, unsaved.
	/// </summary>
	public static int getCurrentLevel(int saveIndex) {
		if(usePlayerPrefs) {
			if(PlayerPrefs.HasKey(string.Format("{0}-currentLevel", saveIndex))) {
				return PlayerPrefs.GetInt(string.Format("{0}-currentLevel", saveIndex));
			} else {
				PlayerPrefs.SetInt(string.Format("{0}-currentLevel", saveIndex), 0);
				return 0;
			}
		} else {
			if(saveDict.HasKey(string.Format("{0}-currentLevel", saveIndex))) {
				return saveDict.GetInt(string.Format("{0}-currentLevel", saveIndex));
			} else {
				saveDict.SetInt(string.Format("{0}-currentLevel", saveIndex), 0);
				return 0;
			}
		}
	}
	
	/// <summary>
	/// Stages the stat without saving.
	/// </summary>
	public static void setBaseMaxHp(int saveIndex, int baseMaxHp) {
		if(usePlayerPrefs) {
			PlayerPrefs.SetInt(string.Format("{0}-baseMaxHp", saveIndex), baseMaxHp);
		} else {
			saveDict.SetInt(string.Format("{0}-baseMaxHp", saveIndex), baseMaxHp);
		}
	}
	/// <summary>
	/// A missing max HP defaults to 10, which is stored unsaved and returned.
	/// </summary>
	public static int getBaseMaxHp(int saveIndex) {
		if(usePlayerPrefs) {
			if(PlayerPrefs.HasKey(string.Format("{0}-baseMaxHp", saveIndex))) {
				return PlayerPrefs.GetInt(string.Format("{0}-baseMaxHp", saveIndex));
			} else {
				PlayerPrefs.SetInt(string.Format("{0}-baseMaxHp", saveIndex), 10);
				return 10;
							}
		} else {
			if(saveDict.HasKey(string.Format("{0}-baseMaxHp", saveIndex))) {
				return saveDict.GetInt(string.Format("{0}-baseMaxHp", saveIndex));
			} else {
				saveDict.SetInt(string.Format("{0}-baseMaxHp", saveIndex), 10);
				return 10;
			}
		}
	}

	/// <summary>
	/// Stages the stat without saving.
	/// </summary>
	public static void setBaseMaxMp(int saveIndex, int baseMaxMp) {
		if(usePlayerPrefs) {
			PlayerPrefs.SetInt(string.Format("{0}-baseMaxMp", saveIndex), baseMaxMp);
		} else {
			saveDict.SetInt(string.Format("{0}-baseMaxMp", saveIndex), baseMaxMp);
		}
	}
	/// <summary>
	/// A missing max MP also defaults to 10, stored unsaved and returned.
	/// </summary>
	public static int getBaseMaxMp(int saveIndex) {
		if(usePlayerPrefs) {
			if(PlayerPrefs.HasKey(string.Format("{0}-baseMaxMp", saveIndex))) {
				return PlayerPrefs.GetInt(string.Format("{0}-baseMaxMp", saveIndex));
			} else {
				PlayerPrefs.SetInt(string.Format("{0}-baseMaxMp", saveIndex), 10);
				return 10;
			}
		} else {
			if(saveDict.HasKey(string.Format("{0}-baseMaxMp", saveIndex))) {
				return saveDict.GetInt(string.Format("{0}-baseMaxMp", saveIndex));
			} else {
				saveDict.SetInt(string.Format("{0}-baseMaxMp", saveIndex), 10);
				return 10;
			}
		}
	}

	/// <summary>
	/// Stages the stat without saving.
	/// </summary>
	public static void setBaseRockPower(int saveIndex, int baseRockPower) {
		if(usePlayerPrefs) {
			PlayerPrefs.SetInt(string.Format("{0}-baseRockPower", saveIndex), baseRockPower);
		} else {
			saveDict.SetInt(string.Format("{0}-baseRockPower", saveIndex), baseRockPower);
		}
	}
	/// <summary>
	/// The three power stats share a default of 2, stored unsaved when the key is missing.
	/// </summary>
	public static int getBaseRockPower(int saveIndex) {
		if(usePlayerPrefs) {
			if(PlayerPrefs.HasKey(string.Format("{0}-baseRockPower", saveIndex))) {
				return PlayerPrefs.GetInt(string.Format("{0}-baseRockPower", saveIndex));
			} else {
				PlayerPrefs.SetInt(string.Format("{0}-baseRockPower", saveIndex), 2);
				return 2;
			}
		} else {
			if(saveDict.HasKey(string.Format("{0}-baseRockPower", saveIndex))) {
				return saveDict.GetInt(string.Format("{0}-baseRockPower", saveIndex));
			} else {
				saveDict.SetInt(string.Format("{0}-baseRockPower", saveIndex), 2);
				return 2;
			}
		}
	}

	/// <summary>
	/// Stages the stat without saving.
	/// </summary>
	public static void setBasePaperPower(int saveIndex, int basePaperPower) {
		if(usePlayerPrefs) {
			PlayerPrefs.SetInt(string.Format("{0}-basePaperPower", saveIndex), basePaperPower);
		} else {
			saveDict.SetInt(string.Format("{0}-basePaperPower", saveIndex), basePaperPower);
		}
	}
	/// <summary>
	/// Missing key: stores and returns 2, like the other power stats.
	/// </summary>
	public static int getBasePaperPower(int saveIndex) {
		if(usePlayerPrefs) {
			if(PlayerPrefs.HasKey(string.Format("{0}-basePaperPower", saveIndex))) {
				return PlayerPrefs.GetInt(string.Format("{0}-basePaperPower", saveIndex));
			} else {
				PlayerPrefs.SetInt(string.Format("{0}-basePaperPower", saveIndex), 2);
				return 2;
			}
		} else {
			if(saveDict.HasKey(string.Format("{0}-basePaperPower", saveIndex))) {
				return saveDict.GetInt(string.Format("{0}-basePaperPower", saveIndex));
			} else {
				saveDict.SetInt(string.Format("{0}-basePaperPower", saveIndex), 2);
				return 2;
			}
		}
	}

	/// <summary>
	/// Stages the stat without saving.
	/// </summary>
	public static void setBaseScissorsPower(int saveIndex, int baseScissorsPower) {
		if(usePlayerPrefs) {
			PlayerPrefs.SetInt(string.Format("{0}-baseScissorsPower", saveIndex), baseScissorsPower);
		} else {
			saveDict.SetInt(string.Format("{0}-baseScissorsPower", saveIndex), baseScissorsPower);
		}
	}
	/// <summary>
	/// Missing key: stores and returns 2, like the other power stats.
	/// </summary>
	public static int getBaseScissorsPower(int saveIndex) {
		if(usePlayerPrefs) {
			if(PlayerPrefs.HasKey(string.Format("{0}-baseScissorsPower", saveIndex))) {
				return PlayerPrefs.GetInt(string.Format("{0}-baseScissorsPower", saveIndex));
			} else {
				PlayerPrefs.SetInt(string.Format("{0}-baseScissorsPower", saveIndex), 2);
				return 2;
			}
		} else {
			if(saveDict.HasKey(string.Format("{0}-baseScissorsPower", saveIndex))) {
				return saveDict.GetInt(string.Format("{0}-baseScissorsPower", saveIndex));
			} else {
				saveDict.SetInt(string.Format("{0}-baseScissorsPower", saveIndex), 2);
				return 2;
			}
		}
	}

	/// <summary>
	/// Serializes the list with listToStringList and stages it without saving.
	/// </summary>
	public static void setExtraBaseCards(int saveIndex, List<string> listToSave) {
		if(usePlayerPrefs) {
			PlayerPrefs.SetString(string.Format("{0}-extraBaseCards", saveIndex), GlobalFuncs.listToStringList(listToSave));
		} else {
			saveDict.SetString(string.Format("{0}-extraBaseCards", saveIndex), GlobalFuncs.listToStringList(listToSave));
		}
	}
	/// <summary>
	/// Missing key: stores the empty string without saving and returns a new empty list, just as
	/// getCurrentSpells does.
	/// </summary>
	public static List<string> getExtraBaseCards(int saveIndex) {
		if(usePlayerPrefs) {
			if(PlayerPrefs.HasKey(string.Format("{0}-extraBaseCards", saveIndex))) {
                return GlobalFuncs.stringListToList(PlayerPrefs.GetString(string.Format("{0}-extraBaseCards", saveIndex)));
			} else {
				List<string> setSpells = new List<string>();
				string curSpells = String.Empty;
				PlayerPrefs.SetString(string.Format("{0}-extraBaseCards", saveIndex), curSpells);
				return setSpells;
			}
		} else {
			if(saveDict.HasKey(string.Format("{0}-extraBaseCards", saveIndex))) {
                return GlobalFuncs.stringListToList(saveDict.GetString(string.Format("{0}-extraBaseCards", saveIndex)));
			} else {
				List<string> setSpells = new List<string>();
				string curSpells = String.Empty;
				saveDict.SetString(string.Format("{0}-extraBaseCards", saveIndex), curSpells);
				return setSpells;
			}
		}	
	}

	/// <summary>
	/// Commits every per-slot value staged by setters and by getter defaults. It calls Save on
	/// whichever backend usePlayerPrefs selects, so it should run after a batch of per-slot writes.
	/// </summary>
	public static void finishSave() {
		if(usePlayerPrefs) {
			PlayerPrefs.Save();
		} else {
			saveDict.Save();
		}
	}
}
