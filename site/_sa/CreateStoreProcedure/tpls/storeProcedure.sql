-- sp_[@tableName]：保存 [@tableName] 的一条记录（@id 为 0 时新增，大于 0 时修改），@identity 返回记录的 id，小于 1 为失败
CREATE PROCEDURE [sp_[@tableName]]
[@declareColumns]	@identity int OUTPUT
AS
BEGIN
	SET NOCOUNT ON;
	IF @id > 0
	BEGIN
		UPDATE [[@tableName]] SET
	[@updateColumns]
		WHERE id = @id;
		SET @identity = @id;
	END
	ELSE
	BEGIN
		INSERT INTO [[@tableName]] (
	[@columnNames]
		) VALUES (
	[@columnValues]
		);
		SET @identity = SCOPE_IDENTITY();
	END
	RETURN 0;
END;
